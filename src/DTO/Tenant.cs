/*
 * Tenant id and contact data, mapped from the Tenant row.
 */
namespace BLL.DTO.Tenant;

public class TenantDTO
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
}
