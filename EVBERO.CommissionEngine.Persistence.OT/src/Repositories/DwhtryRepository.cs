/*
 * Exposes Dwhtry records through the shared BaseRepository and defines no extra members; the
 * context and logger go straight to the base constructor.
 */
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DwhtryRepository : BaseRepository<EVBERO.CommissionEngine.Domain.OT.Dwhtry>, EVBERO.CommissionEngine.Persistence.Interfaces.OT.IDwhtryRepository
    {
        public DwhtryRepository(CommissionContext db, ILogger<DwhtryRepository> log) : base(db, log)
        {
        }
    }
}
