/*
 * Exposes schema dealer links through the generic base repository with no extra queries. All data
 * access is inherited from the base type.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class SchemaDealerRepository : BaseRepository<SchemaDealer>, ISchemaDealerRepository
    {

        public SchemaDealerRepository(CommissionContext db, ILogger<SchemaDealerRepository> log)
        : base(db, log)
        {
        }
    }
}
