/*
 * Repository for ChannelMember entities built on BaseRepository, adding one method that runs a
 * caller-supplied raw SQL string against the CommissionContext database.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class ChannelMemberRepository : BaseRepository<ChannelMember>, IChannelMemberRepository
    {
        public ChannelMemberRepository(CommissionContext db, ILogger<ChannelMemberRepository> log) : base(db, log) { }      
        public async Task<int> GetByQuery(string query)
        {
            try
            {
                // ExecuteSqlRawAsync yields the number of rows the statement affected, so that
                // count is what gets returned; the bare throw below rethrows with the stack
                // intact.
                var id = await _db.Database.ExecuteSqlRawAsync(query);
                return id;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
