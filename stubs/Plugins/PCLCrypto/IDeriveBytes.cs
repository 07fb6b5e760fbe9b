// Stand-in for PCLCrypto (IDeriveBytes).
namespace PCLCrypto
{
    public interface IDeriveBytes
    {
        /// <summary>
        /// PBKDF2 (HMAC-SHA1) of the UTF-8 password.
        /// </summary>
        byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes);
    }
}
