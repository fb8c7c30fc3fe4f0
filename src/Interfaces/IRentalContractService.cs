/*
 * Single operation: create a rental contract from its create DTO.
 */
using BLL.DTO.RentalContract;

namespace BLL.Interfaces;

public interface IRentalContractService
{
    Task Create(RentalContractCreateDTO item);
}
