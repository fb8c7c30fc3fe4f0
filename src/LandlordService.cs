/*
 * Empty landlord service, registered for ILandlordService in the example.
 */
using BLL.Interfaces;

namespace BLL.Services;

public class LandlordService : ILandlordService
{
}
