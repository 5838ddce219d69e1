/*
 * Extends the AchievedEvent repository with synchronous lookups: a single long, events for one
 * master datum ID or a list of them, and IDs for a from/to event type pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IAchievedEventRepository : IAsyncRepository<AchievedEvent>
    {
        long maxAchievedEventTypeID();
        List<AchievedEvent> lstAchievedCommissionableEvents(long MasterDatumID);
        List<AchievedEvent> lstMasterDatumID(List<long> lstMasterDatumID);
        List<long> GetlstMasterDataIDs(long from_AchievedEventTypeID, long to_AchievedEventTypeID);
    }
}
