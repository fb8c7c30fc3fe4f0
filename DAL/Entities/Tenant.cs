/*
 * Tenant contact row: email and phone number, both optional.
 */
namespace DAL.Entities;

public class Tenant
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
}
