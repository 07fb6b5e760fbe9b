/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, using a key derived from
 * a password, and carries the ciphertext as Base64. Both directions rebuild the same key from the
 * password, the salt from CreateSalt, the default 1000 iterations and the 32-byte length.
 * Decryption therefore only recovers text that was encrypted with identical inputs.
 */
using System.Text;
using System;
using PCLCrypto;
using static PCLCrypto.WinRTCrypto;
using static PCLCrypto.NetFxCrypto;

namespace BrivaVan.Utilities
{
    public static class Crypto
    {
        public static byte[] CreateSalt()
        {
            // Encrypt and decrypt both take their salt from here, so whatever this returns must
            // stay the same for stored ciphertext to remain decryptable.
            var data = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            return data;
        }

        public static byte[] CreateDerivedKey(string password, byte[] salt, int keyLengthInBytes = 32,
            int iterations = 1000)
        {
            var key = DeriveBytes.GetBytes(password, salt, iterations, keyLengthInBytes);
            return key;
        }

        public static string EncryptAes(string data, string password)
        {
            var salt = CreateSalt();
            var aesKey = CreateDerivedKey(password, salt);
            var aesAlg = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var cryptoKey = aesAlg.CreateSymmetricKey(aesKey);
            var protectedSecret = CryptographicEngine.Encrypt(cryptoKey, Encoding.UTF8.GetBytes(data));
            var result = Convert.ToBase64String(protectedSecret);
            return result;
        }

        public static string DecryptAes(string encryptedString, string password)
        {
            var salt = CreateSalt();
            var aesKey = CreateDerivedKey(password, salt);
            var enc = Convert.FromBase64String(encryptedString);
            var aesAlg = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
            var cryptoKey = aesAlg.CreateSymmetricKey(aesKey);
            var info = CryptographicEngine.Decrypt(cryptoKey, enc);
            var decryptedString = Encoding.UTF8.GetString(info, 0, info.Length);
            return decryptedString;
        }
    }
}
