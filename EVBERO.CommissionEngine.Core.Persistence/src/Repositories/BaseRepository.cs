/*
 * Generic EF Core repository over one entity type of CommissionContext, shared by every repository
 * below through the protected _db context. Each write method stages its change and saves at once,
 * so every call commits on its own, along with anything else already pending on the same context.
 * Delete by id or by predicate first loads the rows through GetByIdAsync or ListAllAsync, then
 * removes them. Reads either return lists, tracked except for the paged ones, or return an
 * IQueryable that runs only when the caller enumerates it. BatchInsertOrUpdate loads the matching
 * stored rows in one query, copies incoming values onto them, adds the rest, and saves once.
 */
using EFCore.BulkExtensions;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class BaseRepository<T> : IAsyncRepository<T> where T : class
    {
        protected readonly ILogger _log;
        /// <summary>
        /// Not readonly, and derived repositories query through it directly, so every repository
        /// built on the same context shares one change tracker.
        /// </summary>
        protected CommissionContext _db;

        public BaseRepository(CommissionContext db, ILogger log)
        {
            _db = db;
            _log = log;
        }

        public async Task<T> AddAsync(T entity)
        {
            // After the save, any store-generated key is set on this same instance, which is why
            // it is returned.
            await _db.Set<T>().AddAsync(entity);
            await _db.SaveChangesAsync();

            // Reached only when the save succeeds; a failing save throws before anything is
            // logged.
            _log.LogInformation("Call AddAsync");
            return entity;
        }

        public T Add(T entity)
        {
            _db.Set<T>().Add(entity);
            _db.SaveChanges();
            return entity;
        }

        public async Task<List<T>> AddRangeAsync(List<T> entity)
        {
            await _db.Set<T>().AddRangeAsync(entity);
            await _db.SaveChangesAsync();
            return entity;
        }

        public async Task DeleteAsync(T entity)
        {
            _db.Set<T>().Remove(entity);
            await _db.SaveChangesAsync();
        }

        /// <summary>
        /// An id with no row returns quietly, without an exception and without a save.
        /// </summary>
        public async Task DeleteAsync(long id)
        {
            var entity = await GetByIdAsync(id);
            if (entity == null)
            {
                return;
            }
            _db.Set<T>().Remove(entity);
            await _db.SaveChangesAsync();
        }

        public async Task DeleteAsync(Expression<Func<T, bool>> func)
        {
            var list = await ListAllAsync(func);
            _db.Set<T>().RemoveRange(list);
            await _db.SaveChangesAsync();
        }

        /// <summary>
        /// Each id costs its own lookup and its own save, so if a later id fails, the rows already
        /// deleted stay deleted.
        /// </summary>
        public async Task DeleteMultipleAsync(long[] ids)
        {
            foreach (var id in ids)
            {
                await DeleteAsync(id);
            }
        }

        /// <summary>
        /// FindAsync checks entities the context already tracks before it queries, so the key must
        /// be a single value that fits long.
        /// </summary>
        public async Task<T> GetByIdAsync(long id)
        {
            return await _db.Set<T>().FindAsync(id);
        }

        public T GetById(long id)
        {
            return _db.Set<T>().Find(id);
        }

        /// <summary>
        /// Pages start at 1: page 3 with size 20 skips 40 rows and takes the next 20. The rows are
        /// not tracked, so a later UpdateAsync has to attach them again.
        /// </summary>
        public virtual async Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size)
        {
            return await _db.Set<T>().Skip((page - 1) * size).Take(size).AsNoTracking().ToListAsync();
        }

        public virtual async Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size, Expression<Func<T, bool>> func)
        {
            return await _db.Set<T>().Where(func).Skip((page - 1) * size).Take(size).AsNoTracking().ToListAsync();
        }

        public virtual async Task<IReadOnlyList<T>> ListAllAsync()
        {
            return await _db.Set<T>().ToListAsync();
        }

        public virtual async Task<IReadOnlyList<T>> ListAllAsync(Expression<Func<T, bool>> func)
        {
            return await _db.Set<T>().Where(func).ToListAsync();
        }

        public virtual async Task<IReadOnlyList<T>> ListAllAsync(Expression<Func<T, bool>> func, params Expression<Func<T, object>>[] includes)
        {
            // Each include expression is applied in turn to the filtered query; an empty array
            // leaves the plain Where query.
            var query = _db.Set<T>()
                .Where(func);
            query = includes
                .Aggregate(query, (current, includeProperty) => current.Include(includeProperty));
            return await query.ToListAsync();
        }

        public virtual IQueryable<T> ListAllQuerableAsync()
        {
            // Returns the set itself; nothing runs against the database until the caller
            // enumerates the query.
            return _db.Set<T>();
        }

        public virtual IQueryable<T> ListAllQuerableAsync(Expression<Func<T, bool>> func)
        {
            return _db.Set<T>().Where(func);
        }

        public async Task UpdateAsync(T entity)
        {
            // Setting Modified attaches a detached entity and marks every property as changed, so
            // every column is written, not only the changed ones.
            _db.Entry(entity).State = EntityState.Modified;
            await _db.SaveChangesAsync();
        }

        public async Task<bool> AnyAsync(Expression<Func<T, bool>> func)
        {
            return await _db.Set<T>().AnyAsync(func);
        }

        public async Task<int> CountAsync(Expression<Func<T, bool>> func)
        {
            return await _db.Set<T>().CountAsync(func);
        }

        /// <summary>
        /// Upsert: rows whose UpdateByProperties values (the primary key when none are given) match a stored row
        /// update that row, the others are inserted.
        /// </summary>
        public async Task BatchInsertOrUpdate(List<T> entities, BulkConfig bulkConfig)
        {
            // Rows are matched on UpdateByProperties when the config gives at least one, otherwise
            // on the primary key names; a null config falls back to the primary key.
            var entityType = _db.Model.FindEntityType(typeof(T));
            var keyNames = bulkConfig?.UpdateByProperties?.Count > 0
                ? bulkConfig.UpdateByProperties
                : entityType.FindPrimaryKey().Properties.Select(p => p.Name).ToList();
            var keyProperties = keyNames.Select(name => typeof(T).GetProperty(name)).ToList();

            // one query for the stored rows whose key values all occur in the batch
            var parameter = Expression.Parameter(typeof(T), "x");
            // Starting from a constant true lets the AND chain below work for any number of key
            // properties.
            Expression filter = Expression.Constant(true);
            foreach (var property in keyProperties)
            {
                // The distinct values are copied into an array of the property's own type so the
                // generic Contains call matches the property type. Each key is filtered on its
                // own, so a batch (1,A),(2,B) also loads a stored (1,B); the exact key lookup
                // below leaves such rows unused.
                var values = entities.Select(e => property.GetValue(e)).Distinct().ToArray();
                var typedValues = Array.CreateInstance(property.PropertyType, values.Length);
                Array.Copy(values, typedValues, values.Length);
                var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { property.PropertyType },
                    Expression.Constant(typedValues), Expression.Property(parameter, property));
                filter = Expression.AndAlso(filter, contains);
            }
            var stored = await _db.Set<T>().Where(Expression.Lambda<Func<T, bool>>(filter, parameter)).ToListAsync();

            // Key values are joined with a unit-separator character so that ("ab","c") and
            // ("a","bc") give different keys.
            string KeyOf(T entity) => string.Join("\u001f", keyProperties.Select(p => Convert.ToString(p.GetValue(entity))));
            // Grouping before ToDictionary keeps duplicate stored keys from throwing; the first
            // stored row for a key wins.
            var storedByKey = stored.GroupBy(KeyOf).ToDictionary(g => g.Key, g => g.First());
            var toInsert = new List<T>();
            foreach (var entity in entities)
            {
                if (storedByKey.TryGetValue(KeyOf(entity), out var existing))
                {
                    // The stored row was loaded tracked, so copying every non-key mapped property
                    // from the incoming entity lets change tracking write only the values that
                    // differ. Two incoming entities with the same matched key are copied in turn,
                    // and the last one wins.
                    var entry = _db.Entry(existing);
                    foreach (var property in entry.Properties.Where(p => !p.Metadata.IsPrimaryKey() && p.Metadata.PropertyInfo != null))
                    {
                        property.CurrentValue = property.Metadata.PropertyInfo.GetValue(entity);
                    }
                }
                else
                {
                    toInsert.Add(entity);
                }
            }
            // Everything is committed in one save: the inserts and the updates to tracked rows.
            await _db.Set<T>().AddRangeAsync(toInsert);
            await _db.SaveChangesAsync();
        }
    }
}
