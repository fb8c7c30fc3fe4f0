/*
 * Empty tenant service, registered for ITenantService in the example.
 */
using BLL.Interfaces;

namespace BLL.Services;

public class TenantService : ITenantService
{
}
