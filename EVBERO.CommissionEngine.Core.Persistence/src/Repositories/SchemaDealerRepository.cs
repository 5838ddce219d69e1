/*
 * Gives SchemaDealer entities the operations of the generic base repository and defines no extra
 * queries. The context and logger are forwarded to the base unchanged.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class SchemaDealerRepository : BaseRepository<SchemaDealer>, ISchemaDealerRepository
    {
        public SchemaDealerRepository(CommissionContext db,
                                        ILogger<SchemaDealerRepository> log)
                                        : base(db, log)
        {
        }



    }
}
