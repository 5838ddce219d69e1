/*
 * Cycle queries on top of BaseRepository. Most load enabled cycles of one type with Schemas and
 * their Elements or CalculationSpecification eager-loaded and not tracked, so changes to the
 * results are not saved. DivideAchievedEventsIntoPeriods reads the cycle's last processed event id
 * and the current maximum event id. It then returns the events in between as date-keyed ranges,
 * shaped by the cycle's frequency.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    /// <summary>
    /// Cycle Repository for commission engine context
    /// </summary>
    public class CycleRepository : BaseRepository<Cycle>, ICycleRepository
    {
        /// <summary>
        /// Holds the same context instance that the base class keeps in _db.
        /// </summary>
        private readonly CommissionContext db;
        public CycleRepository(CommissionContext db, ILogger<CycleRepository> log)
            : base(db, log) { this.db = db; }

        /// <summary>
        /// Get scheduled cycles
        /// </summary>
        public async Task<List<Cycle>>  GetScheduledCycles()
        {
            return await db.Cycles.Include(cycle => cycle.Schemas).ThenInclude(schema => schema.Elements)
                .Where(cc => cc.IsEnabled == true && cc.CycleTypeId == (int)TypeOfCycle.Scheduled)
              
                .AsNoTracking().ToListAsync()
                ;
        }

        /// <summary>
        /// Get OnDemand Cycle
        /// </summary>
        public async Task<List<Cycle>> GetOnDemandCycles()
        {
            // Schemas is included twice so that both the Elements branch and the
            // CalculationSpecification branch are loaded under each schema.
            return await db.Cycles.Include(cycle => cycle.Schemas).ThenInclude(schema => schema.Elements)
                .Include(cycle => cycle.Schemas).ThenInclude(schema => schema.CalculationSpecification)
                .Where(cycle => cycle.IsEnabled == true && cycle.CycleTypeId == (int)TypeOfCycle.OnDemand)

                .AsNoTracking().ToListAsync()
                ;
        }

        public async Task<List<Cycle>> GetOnDemandCyclesAndSchemas(string cycleSchemaType)
        {
            // Loads only CalculationSpecification under each schema, not Elements.
            var cycles = await db.Cycles.Include(x=>x.Schemas).ThenInclude(c=>c.CalculationSpecification)
                
                .Where(cycle => cycle.IsEnabled == true && cycle.CycleTypeId == (int)TypeOfCycle.OnDemand)

                .AsNoTracking().ToListAsync();


            return cycles;
        }
        /// <summary>
        /// Returns a list of commissionable events achieved since the last run 
        /// that should be processed in this this or later commission run
        /// </summary>
        /// <param name="id">Cycle ID</param>
        public async Task<List<object>> DivideAchievedEventsIntoPeriods(Int64 id)
        {

            // A synchronous lookup; an unknown id yields null rather than an empty list.
            var cycle = db.Cycles.FirstOrDefault(x => x.ID == id);

            if (cycle is null) return null;
            // The cast to long? makes Max over an empty table give null, and so 0, instead of
            // throwing.
            var MaxEventId = db.AchievedEvents.Max(x => (long?)x.ID) ?? 0;
            // A cycle that has never run starts from event 0, so every event counts.
            var CycleLastEventId = cycle.LastAchievedCommissionableEventId.HasValue ? cycle.LastAchievedCommissionableEventId.Value : 0;

            // Daily gives one entry: today's local date at midnight with the range from the last
            // processed id to the current maximum, for example 120 to 150.
            if (cycle.FrequencyId == (int)CommissionFrequency.Daily)
            {
                //It will be based upon the cycle same time for everyday
                string date = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString("d2") + "-" + DateTime.Now.Day.ToString("d2");
                // The text built above is always in yyyy-MM-dd form, so the parse yields today's
                // date at midnight; its bool result is not checked.
                DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out DateTime toBeParsedDate);
                var result = new { Date = toBeParsedDate, MinEventId = CycleLastEventId, MaxEventID = MaxEventId };
                return new List<object>() { result };
            }
            else if (cycle.FrequencyId == (int)CommissionFrequency.Monthly)
            {
                //It will be based upon the first day of every calendar month

                var groups = await db.AchievedEvents.Where(ae => ae.ID >= CycleLastEventId && ae.ID <= MaxEventId)
                 .Select(ae => new { Date = ae.CreatedAt.Year.ToString() + "-" + ae.CreatedAt.Month.ToString("d2") + "-01", ID = ae.ID })
                 .ToListAsync();

                List<object> response = new List<object>();
                // Events are bucketed by the first day of their CreatedAt month: ids 10–14 in
                // March and 15–20 in April give (March 1, 10, 14) and (April 1, 15, 20). With no
                // events the list is empty.
                foreach (var item in groups.Select(x => x.Date).Distinct())
                {
                    DateTime.TryParseExact(item, "yyyy-MM-dd", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out DateTime toBeParsedDate);
                    // Min and Max are safe because each date comes from at least one event.
                    long startEventId = groups.Where(x => x.Date == item).Min(x => x.ID);
                    long endEventId = groups.Where(x => x.Date == item).Max(x => x.ID);
                    var result = new { Date = toBeParsedDate, MinEventId = startEventId, MaxEventID = endEventId };
                    response.Add(result);
                }


                // The entries are anonymous objects, so callers have to read Date, MinEventId and
                // MaxEventID through reflection or dynamic.
                return response;
            }
            // Frequencies other than Daily and Monthly return null.
            return null;
        }

        /// <summary>
        /// Returns a list of zero or one cycle: the id must match, and the cycle must be enabled
        /// and scheduled.
        /// </summary>
        public async Task<List<Cycle>> GetScheduledCycle(long id)
        {
            return await db.Cycles.Include(cycle => cycle.Schemas).ThenInclude(schema => schema.Elements)
                .Include(cycle => cycle.Schemas).ThenInclude(schema => schema.CalculationSpecification)
                .Where(cycle => cycle.ID == id && cycle.IsEnabled == true && cycle.CycleTypeId == (int)TypeOfCycle.Scheduled)
                .AsNoTracking().ToListAsync();
        }

        public async Task<List<Cycle>> ListAllCyclesAndRelationsAsNoTracking()
        {
            return await db.Cycles.Include(cycle => cycle.Schemas).ThenInclude(schema => schema.Elements)
                .AsNoTracking().ToListAsync();
        }

        /// <summary>
        /// Cycle Lists
        /// This is only used for API Queries, so AsNoTracking is fine.
        /// </summary>
        public async Task<List<Cycle>> ListOfCycleAsNoTracking()
        {
            return await db.Cycles.AsNoTracking().ToListAsync();


        }
    }
}
