/*
 * Repository for instant commission requests that adds a single lookup by ID on top of the generic
 * base, using its own stored context.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class InstantCommissionRequestRepository : BaseRepository<InstantCommissionRequest>, IInstantCommissionRequestRepository
    {
        private readonly CommissionContext db;
        private readonly ILogger<InstantCommissionRequestRepository> Nlog;

        public InstantCommissionRequestRepository(CommissionContext Db, ILogger<InstantCommissionRequestRepository> log) : base(Db, log) { db = Db; this.Nlog = log; }
        /// <summary>
        /// Returns null rather than throwing when no request has the given ID, so callers must
        /// check the result.
        /// </summary>
        public async Task<InstantCommissionRequest> instantRequest(long nstantCommissionRequestID) =>
            await db.InstantCommissionRequests.FirstOrDefaultAsync(icr => icr.ID == nstantCommissionRequestID);
    }
}
