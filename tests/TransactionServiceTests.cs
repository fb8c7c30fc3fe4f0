/*
 * Checks the transaction service's create, list, find and delete calls, and how editing a
 * transaction moves its sum between a flat's balance and its landlord's. AddTransaction seeds flat
 * 42 with balance 0 and no tenant, plus one import holding a single transaction of 100 tied to no
 * flat. It returns both once the commit has assigned the id.
 */
using BLL.DTO.Transactions;
using BLL.Interfaces;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;
using Xunit;

namespace Tests;

public class TransactionServiceTests : DatabaseTest
{
    private async Task<(Flat Flat, int TransactionId)> AddTransaction(TransactionStatus status, bool isFlatBalance)
    {
        var flat = await AddFlat(42, 0, false);
        var uow = Get<IUnitOfWork>();
        var transaction = new Transaction { Sum = 100, Status = status, IsFlatBalance = isFlatBalance, Hash = "h", Date = DateTime.UtcNow };
        // The transaction is saved through its import, which gives it an ExportFilesId.
        await uow.ExportFilesRepository.Create(new ExportFiles { FileName = "f.csv", Transactions = [transaction] });
        await uow.CommitAsync();
        return (flat, transaction.Id);
    }

    [Fact]
    public async Task CreatesListsFindsAndDeletesTransactions()
    {
        var (flat, importedId) = await AddTransaction(TransactionStatus.Potential, true);
        var exportFilesId = (await Get<ITransactionService>().GetById(importedId)).ExportFilesId;

        var id = await Get<ITransactionService>().Create(
            new TransactionCreateDTO(42, 250, TransactionStatus.FlatFound, flat.Id, exportFilesId, "Tenant payment", "h2", DateTime.UtcNow));

        var service = Get<ITransactionService>();
        // GetAll lists the newest first, and GetAllByFlatId finds only the created transaction
        // because the seeded one has no flat.
        Assert.Equal(new[] { id, importedId }, (await service.GetAll()).Select(x => x.Id));
        var created = await service.GetById(id);
        Assert.Equal(("Tenant payment", 250m), (created.Name, created.Sum));
        Assert.Equal(id, Assert.Single(await service.GetAllByFlatId(flat.Id)).Id);
        await service.Delete(id);
        Assert.Equal(importedId, Assert.Single(await Get<ITransactionService>().GetAll()).Id);
    }

    /// <summary>
    /// Across the rows, the old 100 comes off only when the old status is Spent or Undetermined,
    /// and the new 150 goes on only when the new status is Spent. It lands on the landlord when
    /// IsFlatBalance is true and on the flat when false. For example, Spent,true → Spent,false
    /// gives flat +150 and landlord −100, while Potential → Potential moves nothing.
    /// </summary>
    [Theory]
    [InlineData(TransactionStatus.Potential, false, TransactionStatus.Spent, true, 0, 150)]
    [InlineData(TransactionStatus.Potential, false, TransactionStatus.Spent, false, 150, 0)]
    [InlineData(TransactionStatus.Financial, true, TransactionStatus.Spent, false, 150, 0)]
    [InlineData(TransactionStatus.Spent, true, TransactionStatus.Potential, true, 0, -100)]
    [InlineData(TransactionStatus.Spent, false, TransactionStatus.Financial, false, -100, 0)]
    [InlineData(TransactionStatus.Spent, true, TransactionStatus.Spent, false, 150, -100)]
    [InlineData(TransactionStatus.Spent, false, TransactionStatus.Spent, true, -100, 150)]
    [InlineData(TransactionStatus.Undetermined, false, TransactionStatus.Spent, true, -100, 150)]
    [InlineData(TransactionStatus.Undetermined, true, TransactionStatus.Spent, false, 150, -100)]
    [InlineData(TransactionStatus.Undetermined, true, TransactionStatus.Financial, true, 0, -100)]
    [InlineData(TransactionStatus.Potential, true, TransactionStatus.Potential, true, 0, 0)]
    public async Task UpdateTakesTheBookedSumOffAndPutsTheNewSumOn(TransactionStatus oldStatus, bool oldIsFlatBalance,
        TransactionStatus newStatus, bool newIsFlatBalance, int flatBalance, int landlordBalance)
    {
        var (flat, id) = await AddTransaction(oldStatus, oldIsFlatBalance);

        await Get<ITransactionService>().Update(new TransactionUpdateDTO
        {
            Id = id, FlatId = flat.Id, Status = newStatus, IsFlatBalance = newIsFlatBalance, Sum = 150, Description = "edited"
        });

        var stored = (await Get<IUnitOfWork>().FlatRepository.GetByID(flat.Id))!;
        Assert.Equal((flatBalance, landlordBalance), ((int)stored.Balance!, (int)stored.Landlord.Balance!));
        var transaction = await Get<ITransactionService>().GetById(id);
        Assert.Equal((newStatus, "edited", 150m), (transaction.Status, transaction.Description, transaction.Sum));
        // InternalFlatId takes the 42 the flat was added with only when the new status is Spent.
        Assert.Equal(newStatus == TransactionStatus.Spent ? 42 : null, transaction.InternalFlatId);
    }

    [Theory]
    [InlineData(true, -100, 0)]
    [InlineData(false, 0, -100)]
    public async Task Update1TakesASpentSumOffTheFlatOrTheLandlordOnce(bool isFlatBalance, int flatBalance, int landlordBalance)
    {
        var (flat, id) = await AddTransaction(TransactionStatus.Potential, isFlatBalance);

        // Two edits to Spent with sum 100 still take it off only once: from the flat when
        // IsFlatBalance is true, from the landlord when false.
        foreach (var description in new[] { null, "edited" })
        {
            await Get<ITransactionService>().Update1(new TransactionUpdateDTO
            {
                Id = id, FlatId = flat.Id, Status = TransactionStatus.Spent, IsFlatBalance = isFlatBalance, Sum = 100, Description = description
            });
        }

        var stored = (await Get<IUnitOfWork>().FlatRepository.GetByID(flat.Id))!;
        Assert.Equal((flatBalance, landlordBalance), ((int)stored.Balance!, (int)stored.Landlord.Balance!));
        var transaction = await Get<ITransactionService>().GetById(id);
        // Update1 also links the transaction to the flat and sets InternalFlatId to 42.
        Assert.Equal((TransactionStatus.Spent, 42, flat.Id), (transaction.Status, transaction.InternalFlatId, transaction.FlatId));
    }
}
