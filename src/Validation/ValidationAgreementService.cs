/*
 * Checks an agreement's date range: an end date without a start date fails, two dates pass only
 * when the start is on or before the end, and a start date alone or no dates at all pass.
 */
using BLL.Interfaces.Validation;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services.Validation;

public class ValidationAgreementService : IValidationAgreementService
{
    private readonly IUnitOfWork _uow;

    public async Task<bool> ValidateAgreement(DateTime? startDate, DateTime? endDate, AgreementType type)
    {
        if (startDate == null && endDate != null)
        {
            return false;
        }

        if (startDate != null && endDate != null)
        {
            return startDate <= endDate;
        }

        return true;
    }
}
