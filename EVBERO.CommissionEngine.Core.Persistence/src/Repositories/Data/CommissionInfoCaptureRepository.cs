/*
 * Repository for CommissionInfoCapture entities on BaseRepository that can also run raw SQL
 * strings against CommissionContext, logging any failure before letting it reach the caller.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionInfoCaptureRepository : BaseRepository<CommissionInfoCapture>, ICommissionInfoCaptureRepository
    {
        /// <summary>
        /// Holds the same logger that is handed to the base constructor, so the catch block can use
        /// it.
        /// </summary>
        private readonly ILogger<CommissionInfoCaptureRepository> _queryLog;

        public CommissionInfoCaptureRepository(CommissionContext db, ILogger<CommissionInfoCaptureRepository> log) : base(db, log) { _queryLog = log; }        
        public async Task<int> GetByQuery(string query)
        {
            try
            {
                var id = await _db.Database.ExecuteSqlRawAsync(query);
                return id;
            }
            catch (Exception ex)
            {
                // The null-conditional skips logging if no logger was injected; throw then
                // rethrows the same exception, stack trace preserved.
                _queryLog?.LogError(ex, "Executing SQL query failed.");
                throw;
            }
        }
    }
}
