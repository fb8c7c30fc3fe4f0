/*
 * Creates a rental contract: maps the create DTO to the entity, stages it and saves at once with
 * the synchronous Commit.
 */
using AutoMapper;
using BLL.DTO.RentalContract;
using BLL.Interfaces;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services;

public class RentalContractService : IRentalContractService
{
    private readonly IUnitOfWork _uow;
    private readonly IMapper _mapper;

    public RentalContractService(IUnitOfWork uow, IMapper mapper)
    {
        _uow = uow;
        _mapper = mapper;
    }

    public async Task Create(RentalContractCreateDTO item)
    {
        var newItem = _mapper.Map<RentalContract>(item);
        await _uow.RentalContractRepository.Create(newItem);
        // Blocking save on the scoped context; it also writes any other changes pending in that
        // scope.
        _uow.Commit();
    }
}
