/*
 * Checks that updating a user lower-cases the email and, only when a password is given, replaces
 * the hash with one built from the user's stored salt.
 */
using BLL.DTO.Users;
using BLL.Interfaces;
using Common.Security;
using DAL.Entities;
using DAL.Interfaces;
using Xunit;

namespace Tests;

public class UserServiceTests : DatabaseTest
{
    [Theory]
    [InlineData("new-secret")]
    [InlineData(null)]
    public async Task UpdateLowerCasesTheEmailAndHashesANewPasswordWithTheUsersSalt(string? password)
    {
        var uow = Get<IUnitOfWork>();
        var user = new User { Email = "old@example.com", Salt = [7, 7, 7, 7], PasswordHash = [1, 2, 3] };
        await uow.UserRepository.Create(user);
        await uow.CommitAsync();

        // Id + 1 matches no user; the single-row check at the end shows this update inserts
        // nothing.
        await Get<IUserService>().Update(new UserUpdateDTO { Id = user.Id + 1, Email = "other@example.com" });
        await Get<IUserService>().Update(new UserUpdateDTO { Id = user.Id, Email = "New@Example.COM", Password = password });

        Assert.Equal("new@example.com", (await Get<IUserService>().GetById(user.Id)).Email);
        // With a null password the seeded hash must be kept unchanged.
        var expectedHash = password == null ? [1, 2, 3] : PasswordHash.CreatePasswordHash(password, [7, 7, 7, 7]);
        Assert.Equal(expectedHash, (await Get<IUnitOfWork>().UserRepository.GetByID(user.Id))!.PasswordHash);
        Assert.Single(await Get<IUnitOfWork>().UserRepository.GetAll());
    }
}
