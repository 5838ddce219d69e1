/*
 * Repository for DealerCommissionDatum entities with no members of its own; the generic base
 * repository, given the context and logger, supplies every operation.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DealerCommissionDatumRepository : BaseRepository<DealerCommissionDatum>, IDealerCommissionDatumRepository
    {
        public DealerCommissionDatumRepository(CommissionContext db, ILogger<DealerCommissionDatumRepository> log) : base(db, log)
        {
        }

    }
}
