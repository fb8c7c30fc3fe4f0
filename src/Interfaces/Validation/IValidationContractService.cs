/*
 * Checks a contract's start and end dates, returning a boolean.
 */
namespace BLL.Interfaces.Validation;

public interface IValidationContractService
{
    Task<bool> ValidateContract(DateTime startDate, DateTime endDate);
}
