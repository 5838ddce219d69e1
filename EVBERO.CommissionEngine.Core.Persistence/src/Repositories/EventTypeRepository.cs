/*
 * Handles event types: looks them up by name, creates one when the name is missing, and lists them
 * all without tracking.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    using EVBERO.CommissionEngine.Core.Domain;
    using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Logging;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public class EventTypeRepository : BaseRepository<EventType>, IEventTypeRepository
    {
        #region Constractor

        private readonly CommissionContext db;
        public EventTypeRepository(CommissionContext Db, ILogger<EventTypeRepository> log) : base(Db, log) 
        {
            db = Db;
        }

        #endregion
        #region creation

        /// <summary>
        /// Looks up the name first and adds a row only when the lookup returns 0, then reloads the
        /// row by ID. Sequential calls with "Sale" and "sale" therefore return the same row.
        /// </summary>
        public async Task<EventType> CreateIfNotExist(string name)
        {
            var id = await GetIdByNameAsync(name);
            if (id == 0)
            {
                var entity = await this.AddAsync(new EventType { Name = name });
                id = entity.ID;
            }
            return await GetByIdAsync(id);
        }

        #endregion

        public async Task<long> GetIdByNameAsync(string name)
        {
            // Lowercases both sides so the match ignores case; takes the first matching row.
            var result = await ListAllQuerableAsync().Where(r => r.Name.ToLower() == name.ToLower())?.FirstOrDefaultAsync();
            // Returns 0 when no row matches, which CreateIfNotExist uses as its signal to add a
            // row.
            return result?.ID ?? 0;
        }


        public List<EventType> ListOfEventTypeAsNoTracking()
        {
            // The context does not track the returned entities, so changes made to them are not
            // saved.
            return db.EventTypes.AsNoTracking().ToList();
        }
    }
}
