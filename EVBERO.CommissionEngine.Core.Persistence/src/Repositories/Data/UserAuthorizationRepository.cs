/*
 * UserAuthorization repository that adds a lookup by email to the generic BaseRepository members.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    public class UserAuthorizationRepository : BaseRepository<UserAuthorization>, IUserAuthorizationRepository
    {
        public UserAuthorizationRepository(CommissionContext db, ILogger<UserAuthorizationRepository> log) : base(db, log) { }

        public async Task<UserAuthorization> GetByEmail(string email)
        {
            // Lower-casing both sides makes the match case-insensitive; it returns null when
            // nothing matches and the first match when several rows share the address.
            return await _db.Set<UserAuthorization>().FirstOrDefaultAsync(x => x.Email.ToLower() == email.ToLower());
        }
    }
}
