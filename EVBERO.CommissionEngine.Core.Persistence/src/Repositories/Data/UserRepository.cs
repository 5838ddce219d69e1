/*
 * User repository that adds a search returning the codes of one requester's users, on top of the
 * generic BaseRepository members.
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
    public class UserRepository : BaseRepository<User>, IUserRepository
    {
        public UserRepository(CommissionContext db, ILogger<UserRepository> log) : base(db, log) { }

        /// <summary>
        /// Codes of the agents (users) of the requester that searchObject names, optionally narrowed by name or code.
        /// </summary>
        public async Task<List<string>> SearchRequesterAgent(string searchText, AgentSearchObject searchObject)
        {
            // Only users whose RequesterID equals searchObject's are returned. A null searchText
            // returns all of that requester's codes. Otherwise a user is returned when the text
            // occurs anywhere in its name or in its code.
            return await _db.Set<User>()
                .Where(u => u.RequesterID == searchObject.RequesterID
                            && (searchText == null || u.Name.Contains(searchText) || u.Code.Contains(searchText)))
                .Select(u => u.Code)
                .ToListAsync();
        }
    }
}
