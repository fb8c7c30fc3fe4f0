/*
 * Statement file reads and delete, the statement import and the flat sync.
 */
using BLL.DTO.ExportFiles;
using BLL.DTO.Flats;

namespace BLL.Interfaces;

public interface IExportFilesService
{
    Task<IEnumerable<ExportFilesDTO>> GetAll();
    Task<ExportFilesDTO> GetById(int? id);
    Task Delete(int? id);
    Task<ExportFilesFullDTO> GetFullModel(int exportFileId);
    /// <summary>
    /// The example passes the statement hash first and prints the nullable id it returns.
    /// </summary>
    Task<int?> Create(
        string hash,
        string fileName,
        IList<(string flatNumber, string name, decimal sum, string accountNumber, string title, DateTime date)> landlordBills,
        IList<(string flatNumber, string name, decimal sum, string accountNumber, string title, DateTime date)> tenantBills);
    Task<int> SaveFlatsData(List<SyncFlatDTO> flats);
}
