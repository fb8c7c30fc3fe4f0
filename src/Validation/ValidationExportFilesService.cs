/*
 * Reports whether an export file with the given hash is already stored: CanSync returns true when
 * at least one stored file has exactly that hash and false otherwise.
 */
using BLL.Interfaces.Validation;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services.Validation;

public class ValidationExportFilesService : IValidationExportFilesService
{
    private readonly IUnitOfWork _uow;

    public ValidationExportFilesService(IUnitOfWork uow)
    {
        _uow = uow;
    }

    public async Task<bool> CanSync(string hash)
    {
        var hasSameFile = (await _uow.ExportFilesRepository.GetByPredicate(x => x.Hash == hash)).Any();
        return hasSameFile;
    }
}
