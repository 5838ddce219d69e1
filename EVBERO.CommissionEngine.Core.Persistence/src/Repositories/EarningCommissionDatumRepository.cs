/*
 * Binds EarningCommissionDatum entities to the generic repository base, forwarding the commission
 * context and logger; all its data access comes from that base.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class EarningCommissionDatumRepository : BaseRepository<EarningCommissionDatum>, IEarningCommissionDatumRepository
    {
        public EarningCommissionDatumRepository(CommissionContext db, ILogger<EarningCommissionDatumRepository> log) : base(db, log)
        {
        }
    }
}
