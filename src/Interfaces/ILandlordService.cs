/*
 * Landlord service interface with no members, implemented by LandlordService.
 */
namespace BLL.Interfaces;

public interface ILandlordService
{
}
