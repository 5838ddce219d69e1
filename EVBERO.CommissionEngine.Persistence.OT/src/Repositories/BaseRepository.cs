/*
 * Generic Entity Framework Core repository that the entity repositories here derive from, wrapping
 * one CommissionContext and exposing add, delete, lookup, paging, filtering and counting over
 * DbSet<T>. Each write method calls SaveChanges on the whole context right away, so any other
 * pending changes tracked by the same context are committed with it. Paged queries pass through
 * OrderByKey so that Skip and Take run over a primary-key order.
 */
using Microsoft.EntityFrameworkCore;
using Audit.EntityFramework;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories;

public class BaseRepository<T> :  IAsyncRepository<T> where T : class
{
    protected readonly ILogger _log;

    public BaseRepository(CommissionContext db, ILogger log)
    {
        _db = db;
        _log = log;
    }

    protected CommissionContext _db;

    /// <summary>
    /// The store-generated key is filled in during SaveChangesAsync, so the returned instance
    /// already carries its ID.
    /// </summary>
    public async Task<T> AddAsync(T entity)
    {
        await _db.Set<T>().AddAsync(entity);
        await _db.SaveChangesAsync();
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

    public async Task DeleteAsync(long id)
    {
        // An unknown ID is a silent no-op rather than an error.
        var entity = await GetByIdAsync(id);
        if (entity == null) return;
        _db.Set<T>().Remove(entity);
        await _db.SaveChangesAsync();
    }

    public async Task DeleteAsync(Expression<Func<T, bool>> func)
    {
        var lstEntity = await ListAllAsync(func);
        _db.Set<T>().RemoveRange(lstEntity);
        await _db.SaveChangesAsync();
    }

    /// <summary>
    /// Deletes one ID at a time, each with its own lookup and save. Deletes that already ran stay
    /// committed if a later one throws.
    /// </summary>
    public async Task DeleteMultipleAsync(long[] ids)
    {
        foreach (var item in ids)
        {
            await DeleteAsync(item);
        }
    }

    /// <summary>
    /// FindAsync returns an instance the context already tracks without querying; otherwise it
    /// queries the database. It returns null when nothing matches. T's primary key must be a single
    /// value that a long can match.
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
    /// page is 1-based: page 3 with size 20 skips 40 rows and takes 20. The results are not
    /// tracked, so changing them saves nothing unless UpdateAsync is called.
    /// </summary>
    public virtual async Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size)
    {
        return await OrderByKey(_db.Set<T>())
            .Skip((page - 1) * size)
            .Take(size).AsNoTracking().ToListAsync();
    }

    public virtual async Task<IReadOnlyList<T>> GetPagedReponseAsync(int page, int size, Expression<Func<T, bool>> func)
    {
        return await OrderByKey(_db.Set<T>()
            .Where(func))
            .Skip((page - 1) * size)
            .Take(size).AsNoTracking().ToListAsync();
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
        IQueryable<T> query = _db.Set<T>().Where(func);

        query = includes.Aggregate(query, (current, includeProperty) => current.Include(includeProperty));
        return await query.ToListAsync();
    }

    /// <summary>
    /// Returns a tracked query that has not run yet. Nothing executes until the caller enumerates
    /// it.
    /// </summary>
    public virtual IQueryable<T> ListAllQuerableAsync()
    {
        return _db.Set<T>();
    }

    public virtual IQueryable<T> ListAllQuerableAsync(Expression<Func<T, bool>> func)
    {
        return _db.Set<T>().Where(func);
    }

    /// <summary>
    /// Setting Modified attaches a detached entity and marks every property as changed, so every
    /// column is written, not only the edited ones.
    /// </summary>
    public async Task UpdateAsync(T entity)
    {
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
    /// Orders by each primary-key property in key order: a key (A, B) gives OrderBy A, then ThenBy
    /// B. A keyless or unmapped type comes back in its original order.
    /// </summary>
    private IQueryable<T> OrderByKey(IQueryable<T> query)
    {
        var key = _db.Model.FindEntityType(typeof(T))?.FindPrimaryKey();
        if (key == null) return query;
        IOrderedQueryable<T> ordered = null;
        foreach (var property in key.Properties)
        {
            var name = property.Name;
            ordered = ordered == null
                ? query.OrderBy(e => EF.Property<object>(e, name))
                : ordered.ThenBy(e => EF.Property<object>(e, name));
        }
        return ordered ?? query;
    }
}
