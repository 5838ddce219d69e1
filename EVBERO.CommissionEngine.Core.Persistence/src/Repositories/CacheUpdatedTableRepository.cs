/*
 * Reads the cache-update table: either all its rows, or the first row whose EntryName equals a
 * given table name, with null returned when none matches.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class CacheUpdatedTableRepository : BaseRepository<CacheUpdatedTable>, ICacheUpdatedTableRepository
    {
        private readonly CommissionContext db;
        public CacheUpdatedTableRepository(CommissionContext Db, ILogger<CacheUpdatedTableRepository> log) : base(Db, log)
        {
            db = Db;
        }

        public List<CacheUpdatedTable> ListOfCacheUpdatedTable() 
        {
            return db.CacheUpdatedTables.ToList();
        }

        public CacheUpdatedTable? FirstOrDefaultEntryNametableName(string tableName) 
        {
            // Unlike the achieved-event queries, this one does not use AsNoTracking, so the entity
            // it returns is tracked by the context.
            return db.CacheUpdatedTables.FirstOrDefault(x => x.EntryName == tableName);
        }
    }
}
