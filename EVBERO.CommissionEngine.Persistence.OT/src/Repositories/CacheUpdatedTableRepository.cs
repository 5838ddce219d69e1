/*
 * Reads the table that records cache entries, either all rows at once or a single row found by its
 * EntryName.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class CacheUpdatedTableRepository : BaseRepository<CacheUpdatedTable>, ICacheUpdatedTableRepository
    {
        private readonly CommissionContext db;

        /// <summary>Initializes a new instance of the <see cref="CacheUpdatedTableRepository"/> class.</summary>
        /// <param name="Db">The database to wrap.</param>
        /// <param name="log">The log.</param>
        public CacheUpdatedTableRepository(CommissionContext Db, ILogger<CacheUpdatedTableRepository> log) : base(Db , log)
        {
            db = Db;
        }

        public List<CacheUpdatedTable> ListOfCacheUpdatedTable()
        {
            // Loads every row into memory with change tracking, so edits can be saved through the
            // same context.
            return db.CacheUpdatedTables.ToList();
        }

        public CacheUpdatedTable FirstOrDefaultEntryNametableName(string tableName)
        {
            // Compares EntryName with the argument; returns null when nothing matches, and with no
            // ordering any one of several duplicates may come back.
            return db.CacheUpdatedTables.FirstOrDefault(x => x.EntryName == tableName);
        }
    }
}
