/*
 * Repository for CommissionRulesOperationsDataType entities whose data access comes from
 * BaseRepository, built from the injected CommissionContext and a class-specific logger.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionRulesOperationsDataTypeRepository : BaseRepository<CommissionRulesOperationsDataType>, ICommissionRulesOperationsDataTypeRepository
    {
        /// <summary>
        /// Refers to the context instance also given to the base constructor.
        /// </summary>
        private readonly CommissionContext db;
        public CommissionRulesOperationsDataTypeRepository(CommissionContext db, ILogger<CommissionRulesOperationsDataTypeRepository> log) : base(db, log) { this.db = db; }
    }
}
