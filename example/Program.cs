// The start of this library: joins the real classes as a caller of the business layer would,
// then runs a flat sync, a bank-statement import, the monthly charge and the reminder data on
// an empty database.
using BLL.DTO.Flats;
using BLL.Interfaces;
using BLL.Interfaces.Validation;
using BLL.Mapping;
using BLL.Services;
using BLL.Services.Validation;
using DAL;
using DAL.Entities;
using DAL.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Example;

/// <summary>
/// DatabaseTest builds its container through CreateServices, on a database named per test class.
/// </summary>
public static class Program
{
    /// <summary>
    /// The DbContext on PostgreSQL, the unit of work, the AutoMapper profile, every service and
    /// console logging.
    /// </summary>
    public static ServiceProvider CreateServices(string connectionString)
    {
        var services = new ServiceCollection();
        // EF Core's own logs are limited to warnings and above, so routine query logs stay off the
        // console.
        services.AddLogging(x => x.AddConsole().AddFilter("Microsoft.EntityFrameworkCore", LogLevel.Warning));
        // One RentalDbContext per scope, on PostgreSQL through Npgsql with the given connection
        // string.
        services.AddDbContext<RentalDbContext>(x => x.UseNpgsql(connectionString));
        // Scoped like the context, so within one scope every service shares this unit of work and
        // its context.
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        // Registers the AutoMapper profiles in MappingProfile's assembly and an IMapper for the
        // services.
        services.AddAutoMapper(typeof(MappingProfile));
        services.AddScoped<IExpensesService, ExpensesService>();
        services.AddScoped<IExportFilesService, ExportFilesService>();
        services.AddScoped<ITransactionService, TransactionService>();
        services.AddScoped<IUserService, UserService>();
        services.AddScoped<IFlatService, FlatService>();
        services.AddScoped<IRentalContractService, RentalContractService>();
        services.AddScoped<ILandlordService, LandlordService>();
        services.AddScoped<ITenantService, TenantService>();
        services.AddScoped<ILandlordValidationService, LandlordValidationService>();
        services.AddScoped<IValidationAgreementService, ValidationAgreementService>();
        services.AddScoped<IValidationContractService, ValidationContractService>();
        services.AddScoped<IValidationExportFilesService, ValidationExportFilesService>();
        services.AddScoped<IValidationInvoiceService, ValidationInvoiceService>();
        return services.BuildServiceProvider();
    }

    public static async Task Main()
    {
        // Provider and scope are both disposed when Main ends, which releases the context.
        await using var provider = CreateServices(RentalDbContext.ConnectionString);
        using var scope = provider.CreateScope();
        var services = scope.ServiceProvider;
        var db = services.GetRequiredService<RentalDbContext>();
        // Drops and recreates the database from the current model on every run, so each run starts
        // empty; no migrations are applied.
        db.Database.EnsureDeleted();
        db.Database.EnsureCreated();

        // No service creates landlords or tenants, so they are added through the unit of work.
        var uow = services.GetRequiredService<IUnitOfWork>();
        // Committed before the flat sync, whose row names this landlord by email and the tenant by
        // phone.
        await uow.LandlordRepository.Create(new Landlord { Email = "owner@example.com", PhoneNumber = "+48500100200", AccountNumber = "11100000000000000000000001", Balance = 0 });
        await uow.TenantRepository.Create(new Tenant { Email = "tenant@example.com", PhoneNumber = "+48600100200" });
        await uow.CommitAsync();

        var exportFiles = services.GetRequiredService<IExportFilesService>();
        // One flat row with its values as text; the tenant phone is written differently from the
        // stored one, and the contract end is day-month-year text.
        var synced = await exportFiles.SaveFlatsData([new SyncFlatDTO
        {
            InternalId = 101, Title = "Warszawa, Prosta 12/5", AccountNumber = "22200000000000000000000002",
            LandlordEmail = "owner@example.com", TenantPhone = "600 100 200", ContractEnd = "31-12-2027",
            RentValue = "2500", AdministrationsValue = "400", UtilsValue = "150", GasValue = "60", GarageValue = "200", HMGTValue = "100"
        }]);
        Console.WriteLine($"Synced flats: {synced}");

        // Arguments are the statement hash, the file name, the landlord bills and the tenant
        // bills; both bills name flat 101, the synced InternalId. The tenant payment of 3410
        // equals the synced charges 2500 + 400 + 150 + 60 + 200 + 100, and it goes to the synced
        // flat's account number, while the 1000 payout goes to the landlord's stored account
        // number.
        var importId = await exportFiles.Create("statement-2026-12", "statement-2026-12.csv",
            [("101", "Owner payout", 1000m, "11100000000000000000000001", "Payout 101", DateTime.UtcNow)],
            [("101", "Tenant payment", 3410m, "22200000000000000000000002", "Rent 101", DateTime.UtcNow)]);
        Console.WriteLine($"Imported statement: {importId}");

        var expenses = services.GetRequiredService<IExpensesService>();
        // Runs after the import on the same scoped unit of work; the reminders are read
        // afterwards.
        await expenses.MonthlyCharge();
        foreach (var reminder in await expenses.GetDataMonthlyReminders())
        {
            Console.WriteLine($"Reminder: {reminder.Address}, {reminder.TenantEmail}, {reminder.MonthlySum}");
        }
    }
}
