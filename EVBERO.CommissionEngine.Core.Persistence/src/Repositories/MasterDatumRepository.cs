/*
 * Loads MasterDatum rows by a list of IDs through Entity Framework Core, with each row's
 * Activation filled in. It keeps its own reference to the context it passes to the base
 * repository, so it can query the MasterDatums set directly.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class MasterDatumRepository : BaseRepository<MasterDatum>, IMasterDatumRepository
    {

        private readonly CommissionContext db;

        public MasterDatumRepository(CommissionContext db,
                              ILogger<MasterDatumRepository> log)
                              : base(db, log) 
        {

            this.db = db;
        }


        public async Task<List<MasterDatum>> GetMListasterDatumIncludeActivation(List<long> commissionDataIds)
        {
            // The ID list becomes an SQL IN filter. IDs with no matching row are simply missing
            // from the result, so the result can be shorter than the input. An empty list returns
            // an empty result.
            var commissionDataResult = db.MasterDatums.Include(c => c.Activation)
                       .Where(p => commissionDataIds.Contains(p.ID));

            return await commissionDataResult.ToListAsync();
        }

    }
}
