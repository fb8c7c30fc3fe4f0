/*
 * Flat repository adding reads that load charges, one of them paged by skip and take.
 */
using System.Linq.Expressions;
using DAL.Entities;

namespace DAL.Interfaces;

public interface IFlatRepository : IRepository<Flat>
{
    Task<IEnumerable<Flat>> GetFullModels(Expression<Func<Flat, bool>> predicate);
    Task<IEnumerable<Flat>> GetFlatsForMonthlyPayment(int skip, int take);
}
