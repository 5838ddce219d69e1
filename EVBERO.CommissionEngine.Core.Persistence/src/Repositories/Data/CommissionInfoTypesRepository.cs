/*
 * Repository for CommissionInfoTypes entities that relies on BaseRepository for data access and
 * adds no members beyond the constructor.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionInfoTypesRepository : BaseRepository<CommissionInfoTypes>, ICommissionInfoTypesRepository
    {      
        /// <summary>
        /// Refers to the same CommissionContext instance that the constructor passes to the base.
        /// </summary>
        private readonly CommissionContext db;
        public CommissionInfoTypesRepository(CommissionContext db, ILogger<CommissionInfoTypesRepository> log) : base(db, log){this.db= db;}      
    }
}
