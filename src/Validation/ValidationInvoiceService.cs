/*
 * Decides whether an invoice may be removed: it looks the invoice up by id and refuses only when
 * its status is Printed, allowing every other status.
 */
using BLL.Interfaces.Validation;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services.Validation;

public class ValidationInvoiceService : IValidationInvoiceService
{
    private readonly IUnitOfWork _uow;

    public ValidationInvoiceService(IUnitOfWork uow)
    {
        _uow = uow;
    }

    public async Task<bool> ValidateInvoiceBeforeRemove(int id)
    {
        var invoice = await _uow.InvoiceRepository.GetByID(id);

        if (invoice.Status == InvoiceStatus.Printed)
        {
            return false;
        }

        return true;
    }
}
