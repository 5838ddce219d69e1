/*
 * Reads achieved events from the commission context: the largest event ID, the events of one or
 * several master data records with their event type loaded, and the distinct master data IDs whose
 * event type ID lies in a range. The list queries use AsNoTracking, so the entities they return
 * are not change-tracked by the context.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class AchievedEventRepository : BaseRepository<AchievedEvent>, IAchievedEventRepository
    {
        private readonly CommissionContext db;
        public AchievedEventRepository(CommissionContext Db, ILogger<AchievedEventRepository> log) : base(Db, log)
        {
            db = Db;
        }
        public long maxAchievedEventTypeID()
        {
            // The cast to long? makes Max yield null on an empty table instead of throwing, so 0
            // comes back when no rows exist.
            return db.AchievedEvents.Max(x => (long?)x.ID) ?? 0;
        }

        public List<AchievedEvent> lstAchievedCommissionableEvents(long MasterDatumID)
        {
            return db.AchievedEvents.Include(ace => ace.EventType)
                                .Where(ace => ace.MasterDatumID == MasterDatumID)
                                .AsNoTracking()
                                .ToList();
        }

        public List<AchievedEvent> lstMasterDatumID(List<long> lstMasterDatumID)
        {
            // Contains on the list is translated to an IN filter, so an empty list matches no
            // rows.
            return db.AchievedEvents.Include(ace => ace.EventType)
                                .Where(ace => lstMasterDatumID.Contains(ace.MasterDatumID))
                                .AsNoTracking()
                                .ToList();
        }

        public List<long> GetlstMasterDataIDs(long from_AchievedEventTypeID,
                                                   long to_AchievedEventTypeID)
        {
            // Both bounds are inclusive: from 3 to 5 matches event types 3, 4 and 5, while from
            // greater than to matches nothing.
            return db.AchievedEvents.Include(ace => ace.EventType)
                                    .Where(ace => ace.EventTypeID >= from_AchievedEventTypeID
                                               && ace.EventTypeID <= to_AchievedEventTypeID)
                                    .AsNoTracking()
                                    .Select(x => x.MasterDatumID)
                                    .Distinct()
                                    .ToList();
        }
    }
}
