/*
 * Checks how statement rows are imported as transactions and how flats are created from an
 * external listing. Bill builds a row tuple of flat number, name, sum, account, description and
 * date. Create takes a file hash, a file name, a list booked to landlords and a list booked to
 * flats, and returns the import's id. ParseAddress is called statically to split a title into
 * street, building and apartment.
 */
using BLL.DTO.Flats;
using BLL.Interfaces;
using BLL.Interfaces.Validation;
using BLL.Services;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;
using Xunit;

namespace Tests;

public class ExportFilesServiceTests : DatabaseTest
{
    /// <summary>
    /// Only the flat number, name, sum and month vary, so bills built with equal arguments are
    /// equal tuples, which SkipsBillsImportedBefore relies on to produce repeats.
    /// </summary>
    private static (string, string, decimal, string, string, DateTime) Bill(string flatNumber, string name, decimal sum, int month = 1) =>
        (flatNumber, name, sum, "11100000000000000000000001", "Rent " + flatNumber, new DateTime(2026, month, 10, 0, 0, 0, DateTimeKind.Utc));

    [Fact]
    public async Task ImportsTenantBillsToFlatsAndLandlordBillsToLandlords()
    {
        var flat = await AddFlat(101, 100, true);
        var noBalance = await AddFlat(102, null, true);

        var id = await Get<IExportFilesService>().Create("file-hash", "statement.csv",
            [Bill("101", "Owner payout", 40), Bill("", "No flat number", 70)],
            [Bill("101", "Tenant payment", 300), Bill("102", "Tenant payment", 200), Bill("999", "Unknown", 50)]);

        var uow = Get<IUnitOfWork>();
        var stored = (await uow.FlatRepository.GetByID(flat.Id))!;
        // Flat 101 goes from 100 to 400 and its landlord receives the 40 payout. Flat 102 has a
        // null balance, and the 200 payment leaves it null.
        Assert.Equal(400, stored.Balance);
        Assert.Equal(40, stored.Landlord.Balance);
        Assert.Null((await uow.FlatRepository.GetByID(noBalance.Id))!.Balance);
        var import = await Get<IExportFilesService>().GetFullModel(id!.Value);
        // Five rows, three of them successful: the payout and both tenant payments, the one for
        // flat 102 included. The empty and unknown flat numbers are stored as FlatNotFound with no
        // flat id.
        Assert.Equal((5, 3), (import.CountAll, import.CountSuccessful));
        var unknown = import.Transactions.Where(x => x.Status == TransactionStatus.FlatNotFound).OrderBy(x => x.Name);
        Assert.Equal(new[] { ("No flat number", (int?)null), ("Unknown", null) }, unknown.Select(x => (x.Name, x.FlatId)));
        // CanSync answers true for the hash just imported and false for a hash never seen.
        Assert.True(await Get<IValidationExportFilesService>().CanSync("file-hash"));
        Assert.False(await Get<IValidationExportFilesService>().CanSync("other-hash"));
    }

    [Fact]
    public async Task SkipsBillsImportedBefore()
    {
        var flat = await AddFlat(101, 0, true);
        await Get<IExportFilesService>().Create("first", "first.csv", [], [Bill("101", "Tenant payment", 300)]);

        // The January bill imported before is skipped both in the landlord list and in the tenant
        // list. Only the February payment is booked (300 + 300 = 600) and only it is stored,
        // giving three rows with one success.
        var id = await Get<IExportFilesService>().Create("second", "second.csv", [Bill("101", "Tenant payment", 300)],
            [Bill("101", "Tenant payment", 300), Bill("101", "Tenant payment", 300, month: 2)]);

        Assert.Equal(600, (await Get<IUnitOfWork>().FlatRepository.GetByID(flat.Id))!.Balance);
        var import = await Get<IExportFilesService>().GetFullModel(id!.Value);
        Assert.Equal((3, 1), (import.CountAll, import.CountSuccessful));
        Assert.Equal(2, Assert.Single(import.Transactions).Date.Month);
    }

    [Fact]
    public async Task ListsFindsAndDeletesImportsWithTheirTransactions()
    {
        await AddFlat(101, 0, true);
        var service = Get<IExportFilesService>();
        var first = (await service.Create("first", "first.csv", [], [Bill("101", "Tenant payment", 300)]))!.Value;
        var second = (await service.Create("second", "second.csv", [], [Bill("101", "Tenant payment", 500)]))!.Value;

        // GetAll lists the newer import first. Deleting an import also removes its transaction,
        // while the other import's transaction stays.
        Assert.Equal(new[] { second, first }, (await Get<IExportFilesService>().GetAll()).Select(x => x.Id));
        Assert.Equal("first.csv", (await Get<IExportFilesService>().GetById(first)).FileName);
        Assert.Equal(300, Assert.Single((await Get<IExportFilesService>().GetFullModel(first)).Transactions).Sum);

        await Get<IExportFilesService>().Delete(first);
        Assert.Null(await Get<IExportFilesService>().GetById(first));
        Assert.Equal(500, Assert.Single(await Get<ITransactionService>().GetAll()).Sum);
    }

    [Fact]
    public async Task SyncCreatesNewFlatsOfKnownLandlordsWithContractAndChargesForAKnownTenant()
    {
        await AddFlat(7, 0, true);
        var uow = Get<IUnitOfWork>();
        var byEmail = new Landlord { Email = "Owner@Example.com", AccountNumber = "landlord-acc" };
        var byPhone = new Landlord { PhoneNumber = "+48 500 100 200" };
        var tenant = new Tenant { Email = "tenant@example.com", PhoneNumber = "+48600100200" };
        await uow.LandlordRepository.Create(byEmail);
        await uow.LandlordRepository.Create(byPhone);
        await uow.TenantRepository.Create(tenant);
        await uow.CommitAsync();

        var count = await Get<IExportFilesService>().SaveFlatsData([
            new SyncFlatDTO
            {
                InternalId = 10, Title = "Warszawa, Prosta 12/5", LandlordEmail = " owner@example.com ", TenantPhone = "600-100-200",
                ContractEnd = "31-12-2027", RentValue = "2500", AdministrationsValue = "400", UtilsValue = "150", GasValue = "60",
                GarageValue = "x", HMGTValue = "100"
            },
            new SyncFlatDTO { InternalId = 11, Title = "Rynek 3", LandlordPhone = "500 100 200", TenantPhone = "111" },
            new SyncFlatDTO { InternalId = 7, LandlordEmail = "owner7@example.com" },
            new SyncFlatDTO { InternalId = 12, LandlordEmail = "nobody@example.com" }
        ]);

        Assert.Equal(2, count);
        var flats = (await Get<IUnitOfWork>().FlatRepository.GetFullModels(x => x.InternalId >= 10)).OrderBy(x => x.InternalId).ToList();
        Assert.Equal(new[] { 10, 11 }, flats.Select(x => x.InternalId));
        var synced = flats[0];
        // The city before the comma is dropped from the title, and the landlord is the one found
        // by email.
        Assert.Equal(("Prosta", "12", "5", byEmail.Id), (synced.Street, synced.Building, synced.Apartment, synced.LandlordId));
        var contract = Assert.Single(synced.RentalContracts);
        Assert.Equal((tenant.Id, RentalContractStatus.Active), (contract.TenantId, contract.Status));
        Assert.Equal(new DateTime(2027, 12, 31, 0, 0, 0, DateTimeKind.Utc), contract.EndDate);
        // RentValue is stored as LandlordBill and HMGTValue as Fits, and the unparseable
        // GarageValue "x" becomes a Parking charge of 0. The contract end is read as
        // day-month-year in UTC.
        Assert.Equal(
            new (ExpensesType, decimal?)[] { (ExpensesType.Gas, 60), (ExpensesType.LandlordBill, 2500), (ExpensesType.Administration, 400),
                (ExpensesType.Utility, 150), (ExpensesType.Parking, 0), (ExpensesType.Fits, 100) },
            synced.Expenses.OrderBy(x => x.Type).Select(x => (x.Type, x.Value)));
        // Flat 11 finds its landlord by phone, but tenant phone 111 matches no one, and the flat
        // gets neither a contract nor charges.
        Assert.Equal(byPhone.Id, flats[1].LandlordId);
        Assert.Empty(flats[1].RentalContracts);
        Assert.Empty(flats[1].Expenses);
    }

    /// <summary>
    /// A leading part up to a comma is dropped, a trailing number becomes the building and a part
    /// after a slash the apartment. Missing parts and blank input give empty strings.
    /// </summary>
    [Theory]
    [InlineData("Warszawa, Prosta 12/5", "Prosta", "12", "5")]
    [InlineData("Aleja Jana Pawła 3", "Aleja Jana Pawła", "3", "")]
    [InlineData("Warszawa, Rynek", "Rynek", "", "")]
    [InlineData("  ", "", "", "")]
    public void ParsesAddresses(string input, string street, string building, string apartment)
    {
        Assert.Equal((street, building, apartment), ExportFilesService.ParseAddress(input));
    }
}
