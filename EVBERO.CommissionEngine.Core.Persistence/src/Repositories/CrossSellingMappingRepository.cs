/*
 * Repository for cross-selling mappings that adds no members of its own. All its behaviour comes
 * from BaseRepository, built with the given context and logger.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class CrossSellingMappingRepository : BaseRepository<CrossSellingMapping>, ICrossSellingMappingRepository
    {
        public CrossSellingMappingRepository(CommissionContext db, ILogger<CrossSellingMappingRepository> log) : base(db, log)
        {
        }
    }
}
