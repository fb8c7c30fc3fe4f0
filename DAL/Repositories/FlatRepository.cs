using System.Linq.Expressions;
using DAL.Entities;
using DAL.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace DAL.Repositories;

/// <summary>
/// Every flat query loads the landlord and the rental contracts with their tenants; the full
/// models and the monthly pages add the charges.
/// </summary>
public class FlatRepository : Repository<Flat>, IFlatRepository
{
    public FlatRepository(RentalDbContext context) : base(context)
    {
    }

    protected override IQueryable<Flat> Query =>
        _set.Include(x => x.Landlord).Include(x => x.RentalContracts).ThenInclude(x => x.Tenant).AsSplitQuery();

    public async Task<IEnumerable<Flat>> GetFullModels(Expression<Func<Flat, bool>> predicate)
    {
        return await Query.Include(x => x.Expenses).Where(predicate).ToListAsync();
    }

    public async Task<IEnumerable<Flat>> GetFlatsForMonthlyPayment(int skip, int take)
    {
        return await Query.Include(x => x.Expenses).OrderBy(x => x.Id).Skip(skip).Take(take).ToListAsync();
    }
}
