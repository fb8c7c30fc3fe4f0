/*
 * Generic repository over one entity set of the shared context; each read starts from Query, so a
 * derived repository's includes apply, and is turned into a list before returning.
 */
using System.Linq.Expressions;
using DAL.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace DAL.Repositories;

public class Repository<T> : IRepository<T> where T : class
{
    protected readonly DbSet<T> _set;

    public Repository(RentalDbContext context)
    {
        _set = context.Set<T>();
    }

    /// <summary>
    /// The query every read starts from; a derived repository adds the navigations its callers read.
    /// </summary>
    protected virtual IQueryable<T> Query => _set;

    public async Task<IEnumerable<T>> GetAll()
    {
        return await Query.ToListAsync();
    }

    public async Task<T?> GetByID(int id)
    {
        // Matches the mapped int column named Id, so T must have one; an unknown id gives null.
        return await Query.FirstOrDefaultAsync(x => EF.Property<int>(x, "Id") == id);
    }

    public async Task<IEnumerable<T>> GetByPredicate(Expression<Func<T, bool>> predicate)
    {
        return await Query.Where(predicate).ToListAsync();
    }

    public async Task Create(T item)
    {
        await _set.AddAsync(item);
    }

    public Task Update(T item)
    {
        _set.Update(item);
        return Task.CompletedTask;
    }

    public async Task Delete(int id)
    {
        // FindAsync checks tracked entities before querying; an unknown id removes nothing.
        var item = await _set.FindAsync(id);
        if (item != null)
        {
            _set.Remove(item);
        }
    }

    public async Task Delete(Expression<Func<T, bool>> predicate)
    {
        // Loads every match, then removes them all; no match removes nothing.
        _set.RemoveRange(await _set.Where(predicate).ToListAsync());
    }

    public Task<bool> AnyAsync(Expression<Func<T, bool>> predicate)
    {
        // Uses the bare set, not Query, so includes play no part in the check.
        return _set.AnyAsync(predicate);
    }
}
