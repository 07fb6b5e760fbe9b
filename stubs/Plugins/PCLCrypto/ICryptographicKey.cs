// Stand-in for PCLCrypto (ICryptographicKey).
namespace PCLCrypto
{
    /// <summary>
    /// A key made by an algorithm provider, used by the cryptographic engine.
    /// </summary>
    public interface ICryptographicKey
    {
    }
}
