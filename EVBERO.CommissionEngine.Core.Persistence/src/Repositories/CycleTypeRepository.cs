/*
 * Finds a cycle type by name through the base repository's query and returns its ID instead of the
 * entity.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    using EVBERO.CommissionEngine.Core.Domain;
    using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Logging;

    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class CycleTypeRepository : BaseRepository<CycleType>, ICycleTypeRepository
    {
        public CycleTypeRepository(CommissionContext db, ILogger<CycleTypeRepository> log) : base(db, log) { }


        public async Task<long> GetIdByNameAsync(string name)
        {
            // Both sides are lowercased, so the match ignores case; if several rows match, the
            // first one returned is used.
            var result = await ListAllQuerableAsync().Where(r => r.Name.ToLower() == name.ToLower())?.FirstOrDefaultAsync();
            // Returns 0 when no row matches, so callers must read 0 as "not found".
            return result?.ID ?? 0;
        }
    }
}
