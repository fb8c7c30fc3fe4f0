/*
 * Gives callers one repository per entity type; after staging changes through any of them, a
 * caller calls Commit or CommitAsync once to save them all, as RentalContractService.Create does.
 */
using DAL.Entities;

namespace DAL.Interfaces;

public interface IUnitOfWork
{
    IRepository<Expenses> ExpensesRepository { get; }
    IFlatRepository FlatRepository { get; }
    IRepository<BalanceDeductionsHistory> BalanceDeductionsHistoryRepository { get; }
    IExportFilesRepository ExportFilesRepository { get; }
    IRepository<Transaction> TransactionRepository { get; }
    IRepository<Landlord> LandlordRepository { get; }
    IRepository<Tenant> TenantRepository { get; }
    IRepository<RentalContract> RentalContractRepository { get; }
    IRepository<User> UserRepository { get; }
    IRepository<Invoice> InvoiceRepository { get; }
    void Commit();
    Task CommitAsync();
}
