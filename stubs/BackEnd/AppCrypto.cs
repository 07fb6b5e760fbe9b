// Stands in for the company's web API: the shared-key encryption it has in common with the app
// (the app's AesEncryptor: passwords, manager tokens and Zumero credentials travel encrypted).
using System.Security.Cryptography;
using System.Text;

namespace BackEnd
{
    public static class AppCrypto
    {
        /// <summary>The key the app's AesEncryptor uses.</summary>
        private const string Key = "<encryption-key>";
        private const int SaltSize = 32;

        /// <summary>Base64 of a random 32-byte salt followed by the AES-256-CBC cipher text; key and IV from PBKDF2 of the key.</summary>
        public static string Encrypt(string text)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using var aes = Create(salt);
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            return Convert.ToBase64String(salt.Concat(cipher).ToArray());
        }

        /// <summary>Null when the text is not something Encrypt made.</summary>
        public static string Decrypt(string base64)
        {
            try
            {
                var bytes = Convert.FromBase64String(base64);
                using var aes = Create(bytes.Take(SaltSize).ToArray());
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.Skip(SaltSize).ToArray(), aes.IV));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return null;
            }
        }

        private static Aes Create(byte[] salt)
        {
            var derived = Rfc2898DeriveBytes.Pbkdf2(Key, salt, 1000, HashAlgorithmName.SHA1, SaltSize + 16);
            var aes = Aes.Create();
            aes.Key = derived.Take(SaltSize).ToArray();
            aes.IV = derived.Skip(SaltSize).ToArray();
            return aes;
        }

        /// <summary>Signature of a shared access URL, so that only the URLs handed out open a container.</summary>
        public static string Sign(string secret, string container, string permissions, string expiry)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes($"{container}\n{permissions}\n{expiry}")));
        }
    }
}
