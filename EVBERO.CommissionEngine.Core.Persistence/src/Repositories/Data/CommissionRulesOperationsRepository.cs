/*
 * Repository for CommissionRulesOperations entities that adds nothing to BaseRepository beyond
 * passing it the context and a logger for this type.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionRulesOperationsRepository : BaseRepository<CommissionRulesOperations>, ICommissionRulesOperationsRepository
    {
        /// <summary>
        /// Same CommissionContext instance as the one passed to the base class.
        /// </summary>
        private readonly CommissionContext db;
        public CommissionRulesOperationsRepository(CommissionContext db, ILogger<CommissionRulesOperationsRepository> log) : base(db, log) { this.db = db; }
    }
}
