/*
 * Resolves cycle types by name through the shared base repository, adding only a case-insensitive
 * lookup that returns the matching row's ID.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class CycleTypeRepository : BaseRepository<CycleType>, ICycleTypeRepository
    {
        public CycleTypeRepository(CommissionContext db, ILogger<CycleTypeRepository> log)
        : base(db, log)
        {
        }

        public async Task<long> GetIdByNameAsync(string name)
        {
            // Both sides are lowercased, so "Monthly" matches "monthly". When no row matches,
            // FirstOrDefaultAsync yields null and the coalesce returns 0 instead of throwing.
            return (await ListAllQuerableAsync().Where(r => r.Name.ToLower() == name.ToLower()).FirstOrDefaultAsync())?.ID ?? 0;
        }



    }
}
