using System.Security.Cryptography;

namespace Common.Security;

public static class PasswordHash
{
    private const int Iterations = 100_000;
    private const int HashSize = 32;

    /// <summary>
    /// PBKDF2 with SHA-256 of the password and the given salt.
    /// </summary>
    public static byte[] CreatePasswordHash(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
    }
}
