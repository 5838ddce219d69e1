using Microsoft.EntityFrameworkCore;

using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class CycleRepository : BaseRepository<Cycle>, ICycleRepository
    {
        private readonly CommissionContext db;

        public CycleRepository(CommissionContext db, ILogger<CycleRepository> log)
          : base(db, log)
        {
            this.db = db;
        }

        /// <summary>
        /// Get list of all Cycles with type = On Scheduled and enabled
        /// </summary>
        public async Task<List<Cycle>> GetScheduledCycles()
        {
            return await db.Cycles.Where(cc => cc.IsEnabled == true && cc.CycleTypeId == 1).AsNoTracking().ToListAsync();
        }

        /// <summary>
        /// Get list of all Cycles with type = On Demand and enabled
        /// </summary>
        public async Task<List<Cycle>> GetOnDemandCycles()
        {
            return await db.Cycles.Where(cycle => cycle.IsEnabled == true && cycle.CycleTypeId == 2).AsNoTracking().ToListAsync();
        }

        /// <summary>
        ///  Get all cycle records
        /// </summary>
        public async Task<List<Cycle>> ListOfCycleAsNoTracking()
        {
            return await db.Cycles.AsNoTracking().ToListAsync();
        }

        /// <summary>
        /// Split the achieved events since the cycle's last event into periods (Date, From, To) by the cycle frequency
        /// </summary>
        /// <param name="id">Cycle id</param>
        public async Task<List<object>> DivideAchievedEventsIntoPeriods(long id)
        {
            var currentCycleData = db.Cycles.FirstOrDefault(x => x.ID == id);

            if (currentCycleData == null)
                return null;

            if (!db.AchievedEvents.Any())
                return new List<object>();

            var MaxEventID = db.AchievedEvents.Max(x => x.ID);
            long CycleLastEventID = currentCycleData.LastAchievedCommissionableEventId.HasValue ? currentCycleData.LastAchievedCommissionableEventId.Value : 0;

            // This frequency is every day
            if (currentCycleData.FrequencyId == 1)
            {
                string item = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("d2") + "-" + DateTime.Now.Day.ToString("d2");
                DateTime.TryParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime parsedDate);

                var FristObj = new
                {
                    Date = parsedDate,
                    FromAchievedEventID = CycleLastEventID,
                    ToAchievedEventID = MaxEventID
                };
                return new List<object> { FristObj };
            }
            else
            {
                // This frequency is every month
                if (currentCycleData.FrequencyId == 3)
                {
                    // Get min and max ID for each date
                    var eventsIDs = await db.AchievedEvents
                        .Where(ae => ae.ID >= CycleLastEventID && ae.ID <= MaxEventID).Select(ae => new { Date = ae.CreatedAt.Year.ToString() + "-" + ae.CreatedAt.Month.ToString("d2") + "-" + "01", ID = ae.ID })
                        .ToListAsync();

                    // distinct dates
                    var result = eventsIDs.Select(x => x.Date).Distinct();

                    var events = new List<object>();

                    // Return result
                    // this will be Date, From, To
                    foreach (var item in result)
                    {
                        DateTime.TryParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime parsedDate);

                        var Obj = new
                        {
                            Date = parsedDate,
                            FromAchievedEventID = eventsIDs.Where(x => x.Date == item).Select(x => x.ID).Min(),
                            ToAchievedEventID = eventsIDs.Where(x => x.Date == item).Select(x => x.ID).Max()
                        };

                        events.Add(Obj);
                    }
                    return events;
                }
            }

            return null;
        }
    }
}
