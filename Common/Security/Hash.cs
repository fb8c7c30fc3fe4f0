using System.Security.Cryptography;
using System.Text;

namespace Common.Security;

public static class Hash
{
    /// <summary>
    /// Hex string of the SHA-256 of the text's UTF-8 bytes.
    /// </summary>
    public static string CreateSHA256(string text)
    {
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
