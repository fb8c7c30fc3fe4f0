/*
 * Tenant service interface with no members, implemented by TenantService.
 */
namespace BLL.Interfaces;

public interface ITenantService
{
}
