/*
 * Accepts a contract period when its start is on or before its end, so a start equal to the end
 * passes.
 */
using BLL.Interfaces.Validation;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services.Validation;

public class ValidationContractService : IValidationContractService
{
    private readonly IUnitOfWork _uow;

    public ValidationContractService(IUnitOfWork uow)
    {
        _uow = uow;
    }

    public async Task<bool> ValidateContract(DateTime startDate, DateTime endDate)
    {
        var isValid = startDate <= endDate;
        return isValid;
    }
}
