/*
 * Statement file repository with a read that also loads each file's transactions.
 */
using System.Linq.Expressions;
using DAL.Entities;

namespace DAL.Interfaces;

public interface IExportFilesRepository : IRepository<ExportFiles>
{
    Task<IEnumerable<ExportFiles>> GetFullModels(Expression<Func<ExportFiles, bool>> predicate);
}
