/*
 * Gives DealerCommissionDataDetail entities a repository for
 * IDealerCommissionDataDetailRepository, with every operation inherited from BaseRepository; the
 * constructor only passes the context and logger upward.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class DealerCommissionDataDetailRepository : BaseRepository<DealerCommissionDataDetail>, IDealerCommissionDataDetailRepository
    {
        public DealerCommissionDataDetailRepository(CommissionContext db, ILogger<DealerCommissionDataDetailRepository> log)
            : base(db, log) { }
    }
}
