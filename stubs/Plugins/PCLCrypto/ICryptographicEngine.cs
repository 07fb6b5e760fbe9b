// Stand-in for PCLCrypto (ICryptographicEngine).
namespace PCLCrypto
{
    public interface ICryptographicEngine
    {
        /// <summary>
        /// Encrypts the data; a null IV means all zero bytes.
        /// </summary>
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null);

        /// <summary>
        /// Decrypts the data; a null IV means all zero bytes.
        /// </summary>
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
    }
}
