/*
 * Gives SchemaCalculationSpecification entities the generic base repository's operations and adds
 * no queries. The constructor only hands the context and logger on to the base class.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class SchemaCalculationSpecificationRepository : BaseRepository<SchemaCalculationSpecification>, ISchemaCalculationSpecificationRepository
    {
        public SchemaCalculationSpecificationRepository(CommissionContext db,
                                                 ILogger<SchemaCalculationSpecificationRepository> log)
                                                 : base(db, log)
        {
        }


    }
}
