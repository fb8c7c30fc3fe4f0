/*
 * Flat reads and creation, plus two synchronous monthly payment sums computed from a list of
 * charges.
 */
using BLL.DTO.Expenses;
using BLL.DTO.Flats;
using Common.Enums;

namespace BLL.Interfaces;

public interface IFlatService
{
    Task<IEnumerable<FlatDTO>> GetAll();
    Task<int?> CreateAndReturnId(FlatCreateDTO item);
    decimal? GetMonthlyPayment(List<ExpensesDTO> expenses);
    decimal? GetOldMonthlyPayment(List<ExpensesDTO> expenses, ExpensesType changedType, decimal oldSum);
}
