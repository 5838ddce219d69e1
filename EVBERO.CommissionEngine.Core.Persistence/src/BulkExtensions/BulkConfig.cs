// Stand-in for the BulkConfig class of the EFCore.BulkExtensions package, which the package
// registry does not serve. Only the member the callers set is here; the upsert it configures
// is BaseRepository<T>.BatchInsertOrUpdate, done through EF Core.
using System.Collections.Generic;

namespace EFCore.BulkExtensions
{
    public class BulkConfig
    {
        /// <summary>
        /// Properties that identify an existing row: a row whose values match is updated, the others are inserted.
        /// Empty means the primary key.
        /// </summary>
        public List<string> UpdateByProperties { get; set; } = new List<string>();
    }
}
