/*
 * Reads a user by id and updates email and optional password.
 */
using BLL.DTO.Users;

namespace BLL.Interfaces;

public interface IUserService
{
    Task<UserDTO> GetById(int id);
    Task Update(UserUpdateDTO item);
}
