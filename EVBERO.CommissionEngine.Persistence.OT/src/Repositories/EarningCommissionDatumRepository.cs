/*
 * Exposes EarningCommissionDatum records through the shared BaseRepository and adds no queries of
 * its own; the context and logger go straight to the base constructor.
 */
using Microsoft.Extensions.Logging;

using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using EVBERO.CommissionEngine.Domain.OT;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class EarningCommissionDatumRepository : BaseRepository<EarningCommissionDatum>, IEarningCommissionDatumRepository
    {
        public EarningCommissionDatumRepository(CommissionContext db, ILogger<EarningCommissionDatumRepository> log) : base(db, log)
        {
        }
    }
}
