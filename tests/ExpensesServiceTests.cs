/*
 * Checks the expenses service end to end against the test database. Each test seeds flats and
 * their charges through AddFlat, runs one service call and reads the outcome back through the
 * service or the unit of work. Together the tests fix which charge types count toward a tenant's
 * payment and how invoices are rebuilt from the newest charges. They also check that the monthly
 * charge deducts each flat once, even when a write fails on the way.
 */
using BLL.DTO.Expenses;
using BLL.Interfaces;
using Common.Enums;
using DAL;
using DAL.Interfaces;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Tests;

public class ExpensesServiceTests : DatabaseTest
{
    [Fact]
    public async Task ListsFindsAndDeletesCharges()
    {
        // Two flats hold three charges in all, so GetAll must span flats while GetAllByFlatId
        // returns only this flat's two, Gas ordered before Rent.
        var flat = await AddFlat(1, 0, true, (ExpensesType.Rent, 1000), (ExpensesType.Gas, 50));
        await AddFlat(2, 0, true, (ExpensesType.Rent, 700));
        var service = Get<IExpensesService>();

        Assert.Equal(3, (await service.GetAll()).Count());
        var byFlat = (await service.GetAllByFlatId(flat.Id)).ToList();
        Assert.Equal(new[] { ExpensesType.Gas, ExpensesType.Rent }, byFlat.Select(x => x.Type));
        Assert.Equal(50, (await service.GetById(byFlat[0].Id)).Value);

        await service.Delete(byFlat[0].Id);
        Assert.Null(await Get<IExpensesService>().GetById(byFlat[0].Id));
    }

    [Theory]
    [InlineData(4, false)]
    [InlineData(5, true)]
    [InlineData(6, false)]
    public async Task CreateNotifiesOnlyAtSixActiveNonMonthCharges(int existing, bool notified)
    {
        // The Month charge is seeded but never counts. With existing = 5, the new Gas charge makes
        // six active non-Month charges, and the answer carries the tenant and 5 × 100 + 40 = 540.
        // With 4 or 6 existing the count is five or seven, and both stay null.
        var charges = Enumerable.Repeat((ExpensesType.Rent, (decimal?)100), existing).Append((ExpensesType.Month, 5000));
        var flat = await AddFlat(1, 0, true, charges.ToArray());

        var answer = await Get<IExpensesService>().Create(
            new ExpensesCreateDTO(ExpensesType.Gas, ExpensesStatus.Active, DateTime.UtcNow, 40, "acc", flat.Id));

        Assert.True(answer.expensesId > 0);
        Assert.Equal(ExpensesType.Gas, (await Get<IExpensesService>().GetById(answer.expensesId)).Type);
        Assert.Equal(notified ? "tenant1@example.com" : null, answer.Tenant?.Email);
        Assert.Equal(notified ? 540 : null, answer.Value);
    }

    [Fact]
    public async Task UpdateGivesOldSumAndTheTenantsOldAndNewPayment()
    {
        var flat = await AddFlat(1, 0, true, (ExpensesType.Rent, 1000), (ExpensesType.Gas, 100), (ExpensesType.Parking, 300));
        var rent = flat.Expenses[0];
        var service = Get<IExpensesService>();

        var oldSum = await service.Update(new ExpensesUpdateDTO
        {
            Id = rent.Id, Type = ExpensesType.Rent, Status = ExpensesStatus.Active, CreateTime = DateTime.UtcNow, Value = 1200, FlatId = flat.Id
        });
        // Update returns the charge's previous value, which is passed back so the invoice can show
        // the payment as it was before the change.
        var invoice = await Get<IExpensesService>().GetTenantMonthlyPayment(rent.Id, oldSum!.Value);

        Assert.Equal(1000, oldSum);
        // Parking is left out of the tenant's payment: old 1000 + 100 = 1100, new 1200 + 100 =
        // 1300, and only the rent and gas charges are listed.
        Assert.Equal(1100, invoice.OldPayment);
        Assert.Equal(1300, invoice.NewPayment);
        Assert.Equal("tenant1@example.com", invoice.EmailTenant);
        Assert.Equal(2, invoice.Expenses.Count);
        Assert.Null(await service.Update(new ExpensesUpdateDTO { Id = 999 }));
    }

    [Fact]
    public async Task FindsTheTenantBehindACharge()
    {
        var flat = await AddFlat(1, 0, true, (ExpensesType.Rent, 1000));

        var tenant = await Get<IExpensesService>().GetTenantByExpensesId(flat.Expenses[0].Id);

        Assert.Equal("tenant1@example.com", tenant.Email);
    }

    [Fact]
    public async Task GeneratesInvoicesFromTheNewestChargeOfEachTypeOrZero()
    {
        // Of the two Rent charges the later one, 1000, is copied. Gas keeps its null value, types
        // with no charge are created at 0, and Parking gets no generated row.
        var flat = await AddFlat(1, 0, true, (ExpensesType.Rent, 900), (ExpensesType.Rent, 1000), (ExpensesType.Gas, null), (ExpensesType.Parking, 200));

        await Get<IExpensesService>().GenerateNewTenantInvoices(flat.Id);
        var invoices = (await Get<IExpensesService>().GetTenantInvoicr(flat.Id)).ToList();

        var generated = invoices.Where(x => !flat.Expenses.Any(e => e.Id == x.Id)).OrderBy(x => x.Type).ToList();
        Assert.Equal(new[] { ExpensesType.Rent, ExpensesType.Administrations, ExpensesType.Utilities, ExpensesType.Gas }, generated.Select(x => x.Type));
        Assert.Equal(new decimal?[] { 1000, 0, 0, null }, generated.Select(x => x.Value));
        Assert.Equal(new[] { "acc1", "0000", "000", "acc2" }, generated.Select(x => x.AccountNumber));
        // Seven rows: the four generated ones plus three of the four seeded charges.
        Assert.Equal(7, invoices.Count);
    }

    [Fact]
    public async Task MonthlyChargeDeductsEachFlatOnceAMonthWithAHistoryRow()
    {
        var first = await AddFlat(1, 1000, true, (ExpensesType.Rent, 500), (ExpensesType.Gas, null), (ExpensesType.Parking, 120));
        for (var i = 2; i <= 11; i++)
        {
            await AddFlat(i, 0, false, (ExpensesType.Rent, 10));
        }

        await Get<IExpensesService>().MonthlyCharge();
        // The second run must not deduct again. The first flat goes from 1000 to 1000 − (500 +
        // 120) = 380, the null Gas counting as nothing. Each of the ten flats without a tenant
        // drops from 0 to −10 just once, leaving one history row per flat.
        await Get<IExpensesService>().MonthlyCharge();

        var uow = Get<IUnitOfWork>();
        Assert.Equal(380, (await uow.FlatRepository.GetByID(first.Id))!.Balance);
        Assert.All(await uow.FlatRepository.GetByPredicate(x => x.Id != first.Id), x => Assert.Equal(-10, x.Balance));
        var history = (await uow.BalanceDeductionsHistoryRepository.GetAll()).ToList();
        Assert.Equal(11, history.Count);
        Assert.Contains(history, x => x.FlatId == first.Id && x.Sum == 620 && x.UpdatedBalance == 380);
    }

    [Fact]
    public async Task MonthlyChargeRetriedAfterAFailedCommitDeductsOnce()
    {
        var flat = await AddFlat(1, 1000, true, (ExpensesType.Rent, 500));
        // The first insert of a history row fails, as a passing database error would.
        Get<RentalDbContext>().Database.ExecuteSqlRaw("""
            CREATE SEQUENCE fail_once;
            CREATE FUNCTION fail_once() RETURNS trigger AS $$
            BEGIN IF nextval('fail_once') = 1 THEN RAISE EXCEPTION 'passing error'; END IF; RETURN NEW; END $$ LANGUAGE plpgsql;
            CREATE TRIGGER fail_once BEFORE INSERT ON "BalanceDeductionsHistories" FOR EACH ROW EXECUTE FUNCTION fail_once();
            """);

        // Despite the failed first insert, one run ends with a single deduction of 500 and a
        // single history row, so the failed attempt leaves neither a balance change nor a row
        // behind.
        await Get<IExpensesService>().MonthlyCharge();

        var uow = Get<IUnitOfWork>();
        Assert.Equal(500, (await uow.FlatRepository.GetByID(flat.Id))!.Balance);
        Assert.Equal(500, Assert.Single(await uow.BalanceDeductionsHistoryRepository.GetAll()).Sum);
    }

    [Fact]
    public async Task RemindersSumInvoiceChargesOfFlatsWithAnActiveTenant()
    {
        await AddFlat(5, 0, true, (ExpensesType.Rent, 1000), (ExpensesType.Gas, 60), (ExpensesType.Parking, 200));
        await AddFlat(6, 0, false, (ExpensesType.Rent, 800));

        // Only flat 5 has an active tenant, so flat 6 gets no reminder; the sum 1000 + 60 = 1060
        // leaves out the Parking charge.
        var reminder = Assert.Single(await Get<IExpensesService>().GetDataMonthlyReminders());

        Assert.Equal("Prosta 12/5", reminder.Address);
        Assert.Equal("tenant5@example.com", reminder.TenantEmail);
        Assert.Equal(1060, reminder.MonthlySum);
    }
}
