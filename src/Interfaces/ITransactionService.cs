/*
 * Transaction reads by id or flat, a create returning an int, delete, and two update methods
 * taking the same update DTO.
 */
using BLL.DTO.Transactions;

namespace BLL.Interfaces;

public interface ITransactionService
{
    Task<IEnumerable<TransactionDTO>> GetAll();
    Task<TransactionDTO> GetById(int? id);
    Task Delete(int? id);
    Task<int> Create(TransactionCreateDTO item);
    Task<IEnumerable<TransactionDTO>> GetAllByFlatId(int flatId);
    Task Update1(TransactionUpdateDTO item);
    Task Update(TransactionUpdateDTO item);
}
