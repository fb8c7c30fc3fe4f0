/*
 * Answers whether a landlord may be blocked or deleted. Blocking only needs the landlord to exist,
 * while deleting also needs no flat to reference it through LandlordId.
 */
using BLL.Interfaces.Validation;
using DAL.Entities;
using DAL.Interfaces;

namespace BLL.Services.Validation;

public class LandlordValidationService : ILandlordValidationService
{
    private readonly IUnitOfWork _uow;

    public LandlordValidationService(IUnitOfWork uow)
    {
        _uow = uow;
    }

    public async Task<bool> CanBlockLandlord(int id)
    {
        var landlord = await _uow.LandlordRepository.GetByID(id);

        if (landlord == null ) return false;

        return true;
    }

    public async Task<bool> CanDeleteLandlord(int id)
    {
        var landlord = await _uow.LandlordRepository.GetByID(id);

        if (landlord == null ) return false;

        // An unknown id has already returned false before this query, and a single linked flat is
        // enough to refuse.
        if (await HasFlats(id)) return false;
        
        return true;
    }
    
    private async Task<bool> HasFlats(int id)
    {
        var flats = await _uow.FlatRepository.GetByPredicate(x => x.LandlordId == id);
        return flats.Any();
    }

}
