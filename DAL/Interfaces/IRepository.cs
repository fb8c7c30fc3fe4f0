using System.Linq.Expressions;

namespace DAL.Interfaces;

/// <summary>
/// Create, Update and Delete only stage their change; IUnitOfWork.Commit writes it.
/// </summary>
public interface IRepository<T> where T : class
{
    Task<IEnumerable<T>> GetAll();
    Task<T?> GetByID(int id);
    Task<IEnumerable<T>> GetByPredicate(Expression<Func<T, bool>> predicate);
    Task Create(T item);
    Task Update(T item);
    Task Delete(int id);
    Task Delete(Expression<Func<T, bool>> predicate);
    Task<bool> AnyAsync(Expression<Func<T, bool>> predicate);
}
