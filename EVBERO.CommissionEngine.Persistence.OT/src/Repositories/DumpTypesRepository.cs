/*
 * Exposes DumpTypes records through the shared BaseRepository and adds nothing of its own; the
 * context and logger go straight to the base constructor.
 */
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using Microsoft.Extensions.Logging;

using EVBERO.CommissionEngine.Domain.OT.Data;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DumpTypesRepository : BaseRepository<DumpTypes>, IDumpTypesRepository
    {
        public DumpTypesRepository(CommissionContext db, ILogger<IDumpTypesRepository> log) : base(db, log)
        {
        }
    }
}
