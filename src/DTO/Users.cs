/*
 * User views: an id with email, and an update form with an optional password.
 */
namespace BLL.DTO.Users;

public class UserDTO
{
    public int Id { get; set; }
    public string? Email { get; set; }
}

public class UserUpdateDTO
{
    public int Id { get; set; }
    public string Email { get; set; } = "";
    public string? Password { get; set; }
}
