/*
 * Checks by landlord id whether blocking or deleting is allowed.
 */
namespace BLL.Interfaces.Validation;

public interface ILandlordValidationService
{
    Task<bool> CanBlockLandlord(int id);
    Task<bool> CanDeleteLandlord(int id);
}
