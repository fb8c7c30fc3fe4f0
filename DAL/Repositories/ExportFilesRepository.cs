/*
 * Statement file repository whose full read loads each file's transactions.
 */
using System.Linq.Expressions;
using DAL.Entities;
using DAL.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace DAL.Repositories;

public class ExportFilesRepository : Repository<ExportFiles>, IExportFilesRepository
{
    public ExportFilesRepository(RentalDbContext context) : base(context)
    {
    }

    public async Task<IEnumerable<ExportFiles>> GetFullModels(Expression<Func<ExportFiles, bool>> predicate)
    {
        // The base Query is the plain set here, so Transactions is the only navigation loaded.
        return await Query.Include(x => x.Transactions).Where(predicate).ToListAsync();
    }
}
