/*
 * Generic repository contract that every repository interface here extends. It covers adding,
 * deleting by entity, ID, predicate or ID array, lookups by ID, paging, listing with an optional
 * filter and includes, IQueryable access, updates, existence and count checks, and a batch upsert.
 */
using EFCore.BulkExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IAsyncRepository<T> where T : class
    {
        Task<T> AddAsync(T entity);
        T Add(T entity);
        Task<List<T>> AddRangeAsync(List<T> entity);
        Task DeleteAsync(T entity);
        Task DeleteAsync(long id);
        Task DeleteAsync(Expression<Func<T, bool>> func);
        Task DeleteMultipleAsync(long[] ids);
        Task<T> GetByIdAsync(long id);
        T GetById(long id);
        Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size);
        Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size, Expression<Func<T, bool>> func);
        Task<IReadOnlyList<T>> ListAllAsync();
        Task<IReadOnlyList<T>> ListAllAsync(Expression<Func<T, bool>> func);
        Task<IReadOnlyList<T>> ListAllAsync(Expression<Func<T, bool>> func, params Expression<Func<T, object>>[] includes);
        /// <summary>
        /// These return an unexecuted IQueryable, so further filters compose into one database
        /// query that runs only when enumerated.
        /// </summary>
        IQueryable<T> ListAllQuerableAsync();
        IQueryable<T> ListAllQuerableAsync(Expression<Func<T, bool>> func);
        Task UpdateAsync(T entity);
        Task<bool> AnyAsync(Expression<Func<T, bool>> func);
        Task<int> CountAsync(Expression<Func<T, bool>> func);
        /// <summary>
        /// Rows are matched on the columns listed in bulkConfig.UpdateByProperties, so a caller
        /// that matches on a natural key must name those properties there.
        /// </summary>
        Task BatchInsertOrUpdate(List<T> entities, BulkConfig bulkConfig);
    }
}
