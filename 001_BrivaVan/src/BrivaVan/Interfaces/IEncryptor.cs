/*
 * Declares string encryption and decryption, each with and without hashing, file-to-file
 * encryption and decryption, and decryption of a file into bytes.
 */
namespace BrivaVan.Interfaces
{
    public interface IEncryptor
    {
        string EncryptWithOutHash(string toEncrypt);

        string DecryptWithOutHash(string toDecrypt);

        string Encrypt(string toEncrypt);

        string Decrypt(string toDecrypt);

        void EncryptFileToFile(string inputFile, string outputFile);

        void DecryptFileToFile(string inputFile, string outputFile);

        byte[] DecryptFileToStream(string inputFile);
    }
}
