// Stand-in for PCLCrypto (WinRTCrypto), AES over System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
    public static class WinRTCrypto
    {
        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new AesProviderFactory();

        public static ICryptographicEngine CryptographicEngine { get; } = new AesEngine();

        private class AesProviderFactory : ISymmetricKeyAlgorithmProviderFactory, ISymmetricKeyAlgorithmProvider
        {
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm)
            {
                // Only AES in CBC mode with PKCS#7 padding is opened here, and any other value
                // throws NotSupportedException, whereas PCLCrypto opens many more symmetric
                // algorithms.
                if (algorithm != SymmetricAlgorithm.AesCbcPkcs7)
                {
                    throw new NotSupportedException(algorithm.ToString());
                }
                return this;
            }

            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new AesKey((byte[])keyMaterial.Clone());
        }

        private class AesKey : ICryptographicKey
        {
            public AesKey(byte[] material)
            {
                Material = material;
            }

            public byte[] Material { get; }
        }

        private class AesEngine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }

            private static Aes Create(ICryptographicKey key, byte[] iv)
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = ((AesKey)key).Material;
                aes.IV = iv ?? new byte[aes.BlockSize / 8];
                return aes;
            }
        }
    }
}
