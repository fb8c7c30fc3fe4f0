/*
 * Builds one repository per entity over a single shared context, so changes staged through any of
 * them are saved together.
 */
using DAL.Entities;
using DAL.Interfaces;
using DAL.Repositories;

namespace DAL;

public class UnitOfWork : IUnitOfWork
{
    /// <summary>
    /// Not disposed by this class; the same instance backs every repository below.
    /// </summary>
    private readonly RentalDbContext _context;

    public UnitOfWork(RentalDbContext context)
    {
        _context = context;
        // Created once here and kept for the life of this unit of work; flats and statement files
        // get derived repositories whose reads load navigations.
        ExpensesRepository = new Repository<Expenses>(context);
        FlatRepository = new FlatRepository(context);
        BalanceDeductionsHistoryRepository = new Repository<BalanceDeductionsHistory>(context);
        ExportFilesRepository = new ExportFilesRepository(context);
        TransactionRepository = new Repository<Transaction>(context);
        LandlordRepository = new Repository<Landlord>(context);
        TenantRepository = new Repository<Tenant>(context);
        RentalContractRepository = new Repository<RentalContract>(context);
        UserRepository = new Repository<User>(context);
        InvoiceRepository = new Repository<Invoice>(context);
    }

    public IRepository<Expenses> ExpensesRepository { get; }
    public IFlatRepository FlatRepository { get; }
    public IRepository<BalanceDeductionsHistory> BalanceDeductionsHistoryRepository { get; }
    public IExportFilesRepository ExportFilesRepository { get; }
    public IRepository<Transaction> TransactionRepository { get; }
    public IRepository<Landlord> LandlordRepository { get; }
    public IRepository<Tenant> TenantRepository { get; }
    public IRepository<RentalContract> RentalContractRepository { get; }
    public IRepository<User> UserRepository { get; }
    public IRepository<Invoice> InvoiceRepository { get; }

    public void Commit()
    {
        // Writes the pending changes of every repository in one SaveChanges call, which EF Core
        // runs in a transaction by default.
        _context.SaveChanges();
    }

    public Task CommitAsync()
    {
        return _context.SaveChangesAsync();
    }
}
