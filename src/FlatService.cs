/*
 * Maps flats between entities and DTOs through the unit of work's flat repository, and adds charge
 * values into monthly payments. Creation stages the mapped flat and commits it before its Id is
 * read.
 */
using AutoMapper;
using BLL.DTO.Expenses;
using BLL.DTO.Flats;
using BLL.Interfaces;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services;

public class FlatService : IFlatService
{
    private readonly IUnitOfWork _uow;
    private readonly IMapper _mapper;

    public FlatService(IUnitOfWork uow, IMapper mapper)
    {
        _uow = uow;
        _mapper = mapper;
    }

    public async Task<IEnumerable<FlatDTO>> GetAll()
    {
        var allFlats = await _uow.FlatRepository.GetAll();
        return _mapper.Map<IEnumerable<Flat>, IEnumerable<FlatDTO>>(allFlats);
    }

    public async Task<int?> CreateAndReturnId(FlatCreateDTO item)
    {
        var newItem = _mapper.Map<Flat>(item);
        await _uow.FlatRepository.Create(newItem);
        _uow.Commit();
        return newItem.Id;
    }

    public decimal? GetMonthlyPayment(List<ExpensesDTO> expenses)
    {
        // Null values are skipped, so an empty list or a list of only null values gives 0.
        return expenses.Sum(x => x.Value);
    }

    /// <summary>
    /// The payment before the changed charge took its new value: the charges of the other types
    /// plus the changed charge's old sum.
    /// </summary>
    public decimal? GetOldMonthlyPayment(List<ExpensesDTO> expenses, ExpensesType changedType, decimal oldSum)
    {
        // With Rent 500 and Water 40, where Water is the changed type with an old sum of 30, the
        // result is 500 + 30 = 530.
        return expenses.Where(x => x.Type != changedType).Sum(x => x.Value) + oldSum;
    }
}
