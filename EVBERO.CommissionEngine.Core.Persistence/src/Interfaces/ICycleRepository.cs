/*
 * Extends the Cycle repository with async queries: scheduled and on-demand cycle lists, on-demand
 * cycles with schemas for a type string, untracked lists with or without relations, one ID as a
 * list, and a split into periods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ICycleRepository : IAsyncRepository<Cycle>
    {
        Task<List<Cycle>> GetScheduledCycles();
        Task<List<Cycle>> GetOnDemandCycles();
        Task<List<Cycle>> GetOnDemandCyclesAndSchemas(string cycleSchemaType);
        Task<List<object>> DivideAchievedEventsIntoPeriods(Int64 id);
        Task<List<Cycle>> ListOfCycleAsNoTracking();
        Task<List<Cycle>> GetScheduledCycle(long id);
        Task<List<Cycle>> ListAllCyclesAndRelationsAsNoTracking();
    }
}
