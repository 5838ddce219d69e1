/*
 * Repository for CommissionRulesDataType entities, getting its behaviour from BaseRepository with
 * the injected context and a logger typed to this class.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionRulesDataTypeRepository : BaseRepository<CommissionRulesDataType>, ICommissionRulesDataTypeRepository
    {
        /// <summary>
        /// Keeps the same context object the base repository receives.
        /// </summary>
        private readonly CommissionContext db;
        public CommissionRulesDataTypeRepository(CommissionContext db, ILogger<CommissionRulesDataTypeRepository> log) : base(db, log) { this.db = db; }
    }
}
