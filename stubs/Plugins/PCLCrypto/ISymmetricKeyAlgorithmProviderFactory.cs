// Stand-in for PCLCrypto (ISymmetricKeyAlgorithmProviderFactory).
namespace PCLCrypto
{
    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }
}
