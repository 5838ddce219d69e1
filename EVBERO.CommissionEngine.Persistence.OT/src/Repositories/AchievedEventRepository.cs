/*
 * Reads achieved events through the CommissionContext kept in a field alongside the base
 * repository. Queries select by master datum ID or by an inclusive event type ID range, load
 * EventType eagerly, and return untracked lists, so edits to the results are not saved by the
 * context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class AchievedEventRepository : BaseRepository<AchievedEvent>, IAchievedEventRepository
    {
        private readonly CommissionContext db;

        /// <summary>Initializes a new instance of the <see cref="AchievedEventRepository"/> class.</summary>
        /// <param name="Db">The database to wrap.</param>
        /// <param name="log">The log.</param>
        public AchievedEventRepository(CommissionContext Db, ILogger<AchievedEventRepository> log) : base(Db, log)
        {
            db = Db;
        }

        public long maxAchievedEventTypeID()
        {
            // Returns the largest achieved event ID, not an event type ID; on an empty table Max
            // over non-nullable longs throws InvalidOperationException.
            return db.AchievedEvents.Max(x => x.ID);
        }

        public List<AchievedEvent> lstAchievedCommissionableEvents(long MasterDatumID)
        {
            return db.AchievedEvents.Include(ace => ace.EventType).Where(ace => ace.MasterDatumID == MasterDatumID).AsNoTracking().ToList();
        }

        public  List<AchievedEvent> lstMasterDatumID(List<long> lstMasterDatumID)
        {
            // Contains becomes an SQL IN list; an empty list returns an empty result.
            return db.AchievedEvents.Include(ace => ace.EventType).Where(ace => lstMasterDatumID.Contains(ace.MasterDatumID)).AsNoTracking().ToList();
        }

        public List<long> GetlstMasterDataIDs(long from_AchievedEventTypeID, long to_AchievedEventTypeID)
        {
            // Both bounds are inclusive, so 3 to 5 covers types 3, 4 and 5; Distinct lists a
            // master datum with several matching events once.
            return db.AchievedEvents.Include(ace => ace.EventType).Where(ace => ace.EventTypeID >= from_AchievedEventTypeID && ace.EventTypeID <= to_AchievedEventTypeID).AsNoTracking().Select(x => x.MasterDatumID).Distinct().ToList();
        }

    }
}
