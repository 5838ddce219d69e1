/*
 * Looks up EventType rows by name, ignoring case, creates one when the name is missing, and lists
 * all rows untracked.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class EventTypeRepository : BaseRepository<EventType>, IEventTypeRepository
    {
        private readonly CommissionContext db;

        public EventTypeRepository(CommissionContext Db, ILogger<EventTypeRepository> log) : base(Db, log)
        {
            db = Db;
        }

        /// <summary>
        /// GetIdByNameAsync returning 0 means no match, so a new row is added and its ID used;
        /// either way the entity is reloaded through GetByIdAsync.
        /// </summary>
        public async Task<EventType> CreateIfNotExist(string name)
        {
            long id = await GetIdByNameAsync(name);
            if (id == 0)
            {
                EventType entity = await AddAsync(new EventType { Name = name });
                id = entity.ID;
            }

            return await GetByIdAsync(id);
        }

        public async Task<long> GetIdByNameAsync(string name)
        {
            // Both sides are lowered, so "Sale" and "SALE" match the same row; with duplicates,
            // the first row returned wins.
            EventType t = await ListAllQuerableAsync().Where(r => r.Name.ToLower() == name.ToLower()).FirstOrDefaultAsync();

            return t != null ? t.ID : 0;
        }

        public List<EventType> ListOfEventTypeAsNoTracking()
        {
            return db.EventTypes
                .AsNoTracking()
                .ToList();
        }
    }
}
