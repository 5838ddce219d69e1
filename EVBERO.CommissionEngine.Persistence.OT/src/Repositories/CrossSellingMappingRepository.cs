using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class CrossSellingMappingRepository : BaseRepository<CrossSellingMapping>, ICrossSellingMappingRepository
    {
        /// <summary>Initializes a new instance of the <see cref="CrossSellingMappingRepository"/> class.</summary>
        /// <param name="db">The database to wrap.</param>
        /// <param name="log">The log.</param>
        public CrossSellingMappingRepository(CommissionContext db , ILogger<CrossSellingMappingRepository> log) : base(db , log)
        {
        }
    }
}
