/*
 * Loads a user as a DTO and applies changes from a UserUpdateDTO onto the stored entity. When a
 * new password is given, it is rehashed with the stored salt, and the change is then committed.
 */
using BLL.DTO.Users;
using BLL.Interfaces;
using Common.Security;
using DAL.Entities;
using DAL.Interfaces;
using AutoMapper;

namespace BLL.Services;

public class UserService : IUserService
{
    private readonly IUnitOfWork _uow;
    private readonly IMapper _mapper;


    public UserService(IUnitOfWork uow, IMapper mapper)
    {
        _uow = uow;
        _mapper = mapper;
    }
    
    public async Task<UserDTO> GetById(int id)
    {
        var user = await _uow.UserRepository.GetByID(id);
        var userDTO =  _mapper.Map<User, UserDTO>(user);
        return userDTO;
    }

    public async Task Update(UserUpdateDTO item)
    {
        var oldItem = await _uow.UserRepository.GetByID(item.Id);

        if (oldItem == null) return;
        
        // Lowercased before mapping so the stored email is lowercase; Email must not be null here.
        item.Email = item.Email.ToLowerInvariant();

        var updatedItem = _mapper.Map(item, oldItem);
        
        if (item.Password != null)
        {
            // Reuses oldItem.Salt, so the salt never changes; a null Password skips rehashing.
            updatedItem.PasswordHash = PasswordHash.CreatePasswordHash(item.Password, oldItem.Salt);
        }
        await _uow.UserRepository.Update(updatedItem);
        _uow.Commit();
    }
}
