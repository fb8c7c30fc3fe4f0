/*
 * Says, from a statement hash, whether syncing may go ahead.
 */
namespace BLL.Interfaces.Validation;

public interface IValidationExportFilesService
{
    Task<bool> CanSync(string hash);
}
