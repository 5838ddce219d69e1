/*
 * Binds Dwhtry entities to the generic repository base, forwarding the commission context and
 * logger and declaring no members of its own.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DwhtryRepository : BaseRepository<Dwhtry>, IDwhtryRepository
    {
        public DwhtryRepository(CommissionContext db, ILogger<DwhtryRepository> log) : base(db, log)
        {
        }
    }
}
