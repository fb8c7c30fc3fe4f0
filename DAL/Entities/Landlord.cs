/*
 * Landlord row: email, phone, account number and a balance that may be null.
 */
namespace DAL.Entities;

public class Landlord
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
    public string? AccountNumber { get; set; }
    public decimal? Balance { get; set; }
}
