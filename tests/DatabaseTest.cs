using Common.Enums;
using DAL;
using DAL.Entities;
using DAL.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace Tests;

/// <summary>
/// Joins the services as the example does, on a database of the test class's own that is made
/// empty for each test. Each Get resolves from a new scope, as a new request of a caller would.
/// </summary>
public abstract class DatabaseTest : IDisposable
{
    private readonly ServiceProvider _provider;

    protected DatabaseTest()
    {
        var connection = new NpgsqlConnectionStringBuilder(RentalDbContext.ConnectionString)
        {
            Database = "rental_test_" + GetType().Name.ToLowerInvariant()
        };
        _provider = Example.Program.CreateServices(connection.ConnectionString);
        var db = Get<RentalDbContext>();
        db.Database.EnsureDeleted();
        db.Database.EnsureCreated();
    }

    protected T Get<T>() where T : notnull => _provider.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Stores a flat with its own landlord (balance 0), an active tenant when asked, and the
    /// given active charges, each created a minute after the one before.
    /// </summary>
    protected async Task<Flat> AddFlat(int internalId, decimal? balance, bool withTenant, params (ExpensesType Type, decimal? Value)[] charges)
    {
        var flat = new Flat
        {
            InternalId = internalId,
            Balance = balance,
            Street = "Prosta",
            Building = "12",
            Apartment = internalId.ToString(),
            Landlord = new Landlord { Email = $"owner{internalId}@example.com", Balance = 0 },
            Expenses = charges.Select((x, i) => new Expenses
            {
                Type = x.Type, Value = x.Value, AccountNumber = $"acc{i}", CreateTime = DateTime.UtcNow.AddMinutes(i - charges.Length)
            }).ToList()
        };
        if (withTenant)
        {
            flat.RentalContracts.Add(new RentalContract { Tenant = new Tenant { Email = $"tenant{internalId}@example.com" } });
        }
        var uow = Get<IUnitOfWork>();
        await uow.FlatRepository.Create(flat);
        await uow.CommitAsync();
        return flat;
    }

    public void Dispose() => _provider.Dispose();
}
