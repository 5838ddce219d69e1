/*
 * Implements IDealerCommissionDatumRepository entirely through BaseRepository for
 * DealerCommissionDatum. No members are added, and the constructor simply hands over context and
 * logger.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DealerCommissionDatumRepository : BaseRepository<DealerCommissionDatum>, IDealerCommissionDatumRepository
    {
        public DealerCommissionDatumRepository(CommissionContext db, ILogger<DealerCommissionDatumRepository> log)
            : base(db, log) { }
    }
}
