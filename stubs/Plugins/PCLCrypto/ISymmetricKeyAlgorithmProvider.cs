// Stand-in for PCLCrypto (ISymmetricKeyAlgorithmProvider).
namespace PCLCrypto
{
    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }
}
