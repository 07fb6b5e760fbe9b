// Stand-in for PCLCrypto (NetFxCrypto), over System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public static class NetFxCrypto
    {
        public static IDeriveBytes DeriveBytes { get; } = new Pbkdf2();

        private class Pbkdf2 : IDeriveBytes
        {
            public byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
            {
                using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
                {
                    return pbkdf2.GetBytes(countBytes);
                }
            }
        }
    }
}
