/*
 * Loads master data records for a set of IDs together with each record's linked activation. It
 * queries through its own reference to the context, which it keeps alongside the base repository.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class MasterDatumRepository : BaseRepository<MasterDatum>, IMasterDatumRepository
    {
        private readonly CommissionContext db;

        public MasterDatumRepository(CommissionContext db, ILogger<MasterDatumRepository> log)
        : base(db, log)
        {
            this.db = db;
        }

     public async Task<List<MasterDatum>> GetMListasterDatumIncludeActivation(List<long> commissionDataIds)
     {
            // Contains on the ID list filters by set membership, so an ID with no row is simply
            // absent from the result. An empty list yields an empty result. Activation is loaded
            // within the same query.
            var commissionDataResult = db.MasterDatums
                        .Include(c => c.Activation).Where(p => commissionDataIds.Contains(p.ID));

            return await commissionDataResult.ToListAsync();
        } 
    }
}
