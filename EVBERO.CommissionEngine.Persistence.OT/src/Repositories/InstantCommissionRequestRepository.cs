/*
 * Reads a single instant commission request by its ID from the context, alongside what the shared
 * BaseRepository provides.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.Extensions.Logging;

using EVBERO.CommissionEngine.Domain.OT;

using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using System;


using System.Linq;


using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class InstantCommissionRequestRepository : BaseRepository<InstantCommissionRequest>, IInstantCommissionRequestRepository
    {
        #region Public Constructors

        private readonly CommissionContext db;

        private readonly ILogger<InstantCommissionRequestRepository> Nlog;

        public InstantCommissionRequestRepository(CommissionContext Db, ILogger<InstantCommissionRequestRepository> log) : base(Db, log)
        {
            this.db = Db;
            this.Nlog=log;
        }
        #endregion Public Constructors
        /// <summary>
        /// Returns the first request whose ID matches, or null when none exists. Without
        /// AsNoTracking the entity is tracked, so edits to it are saved with the context.
        /// </summary>
        public async Task<InstantCommissionRequest> instantRequest(long nstantCommissionRequestID)
        {
            return await db.InstantCommissionRequests.FirstOrDefaultAsync(icr => icr.ID == nstantCommissionRequestID);
        }
    }
}
