/*
 * Repository for DealerCommissionDataDetail entities that only passes the commission context and
 * logger to the generic base repository, which supplies all of its data access.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DealerCommissionDataDetailRepository : BaseRepository<DealerCommissionDataDetail>, IDealerCommissionDataDetailRepository
    {

        public DealerCommissionDataDetailRepository(CommissionContext db, ILogger<DealerCommissionDataDetailRepository> log) : base(db, log)
        {

        }
    }
}
