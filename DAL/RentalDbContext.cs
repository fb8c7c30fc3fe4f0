/*
 * EF Core context for the rental database, with one set per stored entity type.
 */
using DAL.Entities;
using Microsoft.EntityFrameworkCore;

namespace DAL;

public class RentalDbContext : DbContext
{
    /// <summary>
    /// The connection string: the RENTAL_DB_CONNECTION environment variable, else the local server.
    /// </summary>
    public static string ConnectionString =>
        Environment.GetEnvironmentVariable("RENTAL_DB_CONNECTION")
        ?? "Host=localhost;Port=5432;Database=rental;Username=postgres;Password=postgres";

    /// <summary>
    /// Options, including the PostgreSQL provider, come from the AddDbContext call in
    /// Program.CreateServices.
    /// </summary>
    public RentalDbContext(DbContextOptions<RentalDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// Each property returns the context's set for its type; as DbSet properties they also put
    /// these ten types into the model that EnsureCreated builds tables from.
    /// </summary>
    public DbSet<Expenses> Expenses => Set<Expenses>();
    public DbSet<Flat> Flats => Set<Flat>();
    public DbSet<Landlord> Landlords => Set<Landlord>();
    public DbSet<Tenant> Tenants => Set<Tenant>();
    public DbSet<RentalContract> RentalContracts => Set<RentalContract>();
    public DbSet<BalanceDeductionsHistory> BalanceDeductionsHistories => Set<BalanceDeductionsHistory>();
    public DbSet<ExportFiles> ExportFiles => Set<ExportFiles>();
    public DbSet<Transaction> Transactions => Set<Transaction>();
    public DbSet<User> Users => Set<User>();
    public DbSet<Invoice> Invoices => Set<Invoice>();
}
