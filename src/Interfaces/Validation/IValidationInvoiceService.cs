/*
 * Checks by invoice id whether an invoice may be removed.
 */
namespace BLL.Interfaces.Validation;

public interface IValidationInvoiceService
{
    Task<bool> ValidateInvoiceBeforeRemove(int id);
}
