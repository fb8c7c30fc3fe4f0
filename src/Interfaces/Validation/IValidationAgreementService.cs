/*
 * Checks agreement dates, either possibly null, against an agreement kind.
 */
using DAL.Entities;

namespace BLL.Interfaces.Validation;

public interface IValidationAgreementService
{
    Task<bool> ValidateAgreement(DateTime? startDate, DateTime? endDate, AgreementType type);
}
