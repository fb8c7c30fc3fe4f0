/*
 * Login row: email plus password hash and salt bytes, both starting empty.
 */
namespace DAL.Entities;

public class User
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public byte[] PasswordHash { get; set; } = [];
    public byte[] Salt { get; set; } = [];
}
