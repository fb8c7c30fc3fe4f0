/*
 * Charge operations: reads, create, update and delete, tenant lookups, invoice and monthly payment
 * data, the monthly charge run and reminder data; the example calls MonthlyCharge before
 * GetDataMonthlyReminders.
 */
using BLL.DTO.Expenses;
using BLL.DTO.Flat;
using BLL.DTO.Tenant;

namespace BLL.Interfaces;

public interface IExpensesService
{
    Task<IEnumerable<ExpensesDTO>> GetAll();
    Task<ExpensesDTO> GetById(int? id);
    Task Delete(int? id);
    Task<IEnumerable<ExpensesDTO>> GetAllByFlatId(int flatId);
    Task<TenantDTO> GetTenantByExpensesId(int id);
    Task<ExpensesNotifyDTO> Create(ExpensesCreateDTO item);
    Task GenerateNewTenantInvoices(int flatId);
    Task<IEnumerable<ExpensesDTO>> GetTenantInvoicr(int flatId);
    Task<ExpensesInvoiceDTO> GetTenantMonthlyPayment(int expensesId, decimal oldSum);
    Task<decimal?> Update(ExpensesUpdateDTO item);
    Task MonthlyCharge();
    Task<List<MonthlyPaymentDataDTO>> GetDataMonthlyReminders();
}
