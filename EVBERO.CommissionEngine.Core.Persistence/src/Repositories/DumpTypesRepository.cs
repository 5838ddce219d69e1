/*
 * Ties DumpTypes entities to the shared generic repository base, passing on the commission context
 * and logger and adding nothing of its own.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DumpTypesRepository : BaseRepository<DumpTypes>, IDumpTypesRepository
    {
        public DumpTypesRepository(CommissionContext db, ILogger<IDumpTypesRepository> log) : base(db,log)
        {
        }
    }
}
