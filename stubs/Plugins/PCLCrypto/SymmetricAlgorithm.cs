// Stand-in for PCLCrypto (SymmetricAlgorithm).
namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        /// <summary>
        /// AES in CBC mode with PKCS#7 padding.
        /// </summary>
        AesCbcPkcs7
    }
}
