/*
 * Exposes schema calculation specifications through the generic base repository with no extra
 * queries. All data access is inherited from the base type, built from context and logger.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class SchemaCalculationSpecificationRepository : BaseRepository<SchemaCalculationSpecification>, ISchemaCalculationSpecificationRepository
    {
        public SchemaCalculationSpecificationRepository(CommissionContext db, ILogger<SchemaCalculationSpecificationRepository> log)
        : base(db, log)
        {
        }
    }
}
