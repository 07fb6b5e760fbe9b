/*
 * Provides three encryption schemes built on fixed keys. EncryptWithOutHash and DecryptWithOutHash
 * use TripleDES in ECB mode, keyed by the MD5 hash of Key, and exchange Base64 text. Encrypt and
 * Decrypt derive an AES-256 key and IV from Key with Rfc2898DeriveBytes and a random 32-byte salt,
 * which sits at the front of the Base64 output so Decrypt can derive both again. The file methods
 * stream data through AES with a key and IV taken from the SHA-512 hash of FinanceDocumentKey,
 * writing to a file or returning the bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BrivaVan.Interfaces;

namespace BrivaVan.Services
{
    public class AesEncryptor : IEncryptor
    {
        /// <summary>
        /// Used as the salt length, as the derived key length (32 bytes, hence AES-256) and as the
        /// offset where ciphertext starts in the combined buffer.
        /// </summary>
        const int SaltSize = 32;
        private const string Key = "<encryption-key>";
        private const string FinanceDocumentKey = "<finance-document-key>";


        public string EncryptWithOutHash(string toEncrypt)
        {
            byte[] resultArray;
            UTF8Encoding utf8 = new UTF8Encoding();

            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();

            // MD5 gives 16 bytes, which TripleDES accepts as a two-part key.
            byte[] keyArray = hashmd5.ComputeHash(utf8.GetBytes(Key));

            // ECB uses no IV, so the same input always gives the same Base64 text and decryption
            // needs only the key.
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            var toEncryptArray = utf8.GetBytes(toEncrypt);
            try
            {
                ICryptoTransform cTransform = tdes.CreateEncryptor();
                resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            }
            finally
            {
                // Runs even when the transform throws, clearing both providers.
                tdes.Clear();
                hashmd5.Clear();
            }

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public string DecryptWithOutHash(string toDecrypt)
        {
            byte[] resultArray;
            UTF8Encoding utf8 = new UTF8Encoding();

            MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();

            byte[] keyArray = hashmd5.ComputeHash(utf8.GetBytes(Key));

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            // Input must be Base64 of whole 8-byte blocks produced by EncryptWithOutHash;
            // otherwise FromBase64String or the padding check throws.
            var toEncryptArray = Convert.FromBase64String(toDecrypt);
            try
            {
                ICryptoTransform cTransform = tdes.CreateDecryptor();
                resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            }
            finally
            {
                tdes.Clear();
                hashmd5.Clear();
            }

            return utf8.GetString(resultArray);
        }

        public string Encrypt(string toEncrypt)
        {
            // This constructor generates a fresh random 32-byte salt, so each call gives different
            // output for the same text.
            using (var pwdBytes = new Rfc2898DeriveBytes(Key, SaltSize))
            {
                var saltBytes = pwdBytes.Salt;
                // Key and IV come from one derived byte stream: the first 32 bytes become the key
                // and the next 16 the IV. Decrypt must request them in the same order.
                var keyBytes = pwdBytes.GetBytes(SaltSize);
                var ivBytes = pwdBytes.GetBytes(16);

                using (var provider = new AesCryptoServiceProvider())
                {
                    provider.KeySize = 256;
                    using (var encryptor = provider.CreateEncryptor(keyBytes, ivBytes))
                    {
                        var memoryStream = null as MemoryStream;
                        var cryptoStream = null as CryptoStream;
                        // The result is the salt followed by the ciphertext. A 5-character ASCII
                        // text pads to one 16-byte block, giving 32 + 16 = 48 bytes, or 64 Base64
                        // characters.
                        return WriteMemoryStream(toEncrypt, ref saltBytes, encryptor, ref memoryStream, ref cryptoStream);
                    }

                }
            }
        }

        public string Decrypt(string toDecrypt)
        {
            try
            {
                byte[] cipherTextWithSaltBytes = Convert.FromBase64String(toDecrypt);

                // The first SaltSize bytes are the salt written by Encrypt, and the rest is
                // ciphertext.
                var saltBytes = cipherTextWithSaltBytes.Take(SaltSize).ToArray();
                var ciphertextBytes = cipherTextWithSaltBytes.Skip(SaltSize)
                    .Take(cipherTextWithSaltBytes.Length - SaltSize).ToArray();

                // The same password and salt produce Encrypt's key and IV again, because the
                // derivation is deterministic.
                using (var pwdBytes = new Rfc2898DeriveBytes(Key, saltBytes))
                {
                    var keyBytes = pwdBytes.GetBytes(SaltSize);
                    var ivBytes = pwdBytes.GetBytes(16);
                    return DecryptWithAes(ciphertextBytes, keyBytes, ivBytes);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as bad Base64 or wrong padding, is rethrown as a plain
                // Exception with the same message and the original as InnerException.
                throw new Exception(e.Message, e);
            }
        }

        public void EncryptFileToFile(string inputFile, string outputFile)
        { 
            EncryptOrDecryptFileToFile(inputFile, outputFile, FileCryptoAction.Encrypt);
        }

        public void DecryptFileToFile(string inputFile, string outputFile)
        {
            EncryptOrDecryptFileToFile(inputFile, outputFile, FileCryptoAction.Decrypt);
        }

        public byte[] DecryptFileToStream(string inputFile)
        {
           return DecryptFileToByteArray(inputFile, FileCryptoAction.Decrypt);
        }

        /// <summary>
        /// saltBytes is grown in place to hold the ciphertext after the salt. The ref streams let
        /// the finally blocks dispose whatever was created.
        /// </summary>
        private static string WriteMemoryStream(string plainText, ref byte[] saltBytes,
            ICryptoTransform encryptor, ref MemoryStream memoryStream, ref CryptoStream cryptoStream)
        {
            try
            {
                memoryStream = new MemoryStream();
                byte[] cipherTextBytes;

                try
                {
                    cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
                    // Disposing the writer also disposes the CryptoStream, which writes the final
                    // padded block; this must happen before ToArray reads the buffer.
                    using (var streamWriter = new StreamWriter(cryptoStream))
                    {
                        streamWriter.Write(plainText);
                    }
                }
                finally
                {
                    cryptoStream?.Dispose();
                }

                // MemoryStream.ToArray still works after the CryptoStream has closed the
                // underlying stream.
                cipherTextBytes = memoryStream.ToArray();
                // Assumes saltBytes holds exactly SaltSize bytes, since the ciphertext is copied
                // to that offset.
                Array.Resize(ref saltBytes, saltBytes.Length + cipherTextBytes.Length);
                Array.Copy(cipherTextBytes, 0, saltBytes, SaltSize, cipherTextBytes.Length);
                return Convert.ToBase64String(saltBytes);
            }
            finally
            {
                memoryStream?.Dispose();
            }
        }

        /// <summary>
        /// Uses the provider's default mode and padding, matching Encrypt's provider, and the
        /// 32-byte key selects AES-256.
        /// </summary>
        private static string DecryptWithAes(byte[] ciphertextBytes, byte[] keyBytes, byte[] ivBytes)
        {
            using (var provider = new AesCryptoServiceProvider())
            {
                using (var decryptor = provider.CreateDecryptor(keyBytes, ivBytes))
                {
                    MemoryStream memoryStream = null;

                    try
                    {
                        memoryStream = new MemoryStream(ciphertextBytes);
                        var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                        var plainTextBytes = new StreamReader(cryptoStream);
                        
                        // Decryption happens as ReadToEnd pulls data through the CryptoStream, so
                        // a wrong key or damaged input fails here.
                        return plainTextBytes.ReadToEnd();
                    }
                    finally
                    {
                        memoryStream?.Dispose();
                    }
                }
            }

        }

        public enum FileCryptoAction
        {
            Encrypt = 1,
            Decrypt = 2
        }

        /// <summary>
        /// Streams inputFile through an AES CryptoStream in write mode into outputFile, using the
        /// fixed key and IV from CreateKey and CreateIv.
        /// </summary>
        private void EncryptOrDecryptFileToFile(string inputFile, string outputFile, FileCryptoAction direction)
        {
            byte[] xBuff = new byte[4097];
            Int64 filePosition = 0;

            AesManaged aes = new AesManaged();

            var aesKey = CreateKey(FinanceDocumentKey);
            var aesIv = CreateIv(FinanceDocumentKey);

            try
            {
                FileStream fsInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read);
                // OpenOrCreate followed by SetLength(0) truncates any existing output file.
                FileStream fsOutput = new FileStream(outputFile, FileMode.OpenOrCreate, FileAccess.Write);
                fsOutput.SetLength(0);

                Int64 fileLength = fsInput.Length;

                CryptoStream cs;
                switch (direction)
                {
                    case FileCryptoAction.Encrypt:
                        cs = new CryptoStream(fsOutput, aes.CreateEncryptor(aesKey, aesIv), CryptoStreamMode.Write);
                        break;
                    case FileCryptoAction.Decrypt:
                        cs = new CryptoStream(fsOutput, aes.CreateDecryptor(aesKey, aesIv), CryptoStreamMode.Write);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
                }


                // Reads 4096-byte chunks until the count read reaches the length taken at the
                // start. The do-while runs once even for an empty file.
                do
                {
                    int xReadTotal = fsInput.Read(xBuff, 0, 4096);

                    cs.Write(xBuff, 0, xReadTotal);

                    filePosition = filePosition + Convert.ToInt64(xReadTotal); 

                } while (filePosition < fileLength);

                // Closing the CryptoStream flushes the final padded block. Encrypting a 10000-byte
                // file gives 10016 bytes, because PKCS7 adds a full 16-byte block when the length
                // is already a multiple of 16.
                cs.Close();
                fsInput.Close();
                fsOutput.Close();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Uses the same chunked loop as EncryptOrDecryptFileToFile but collects the output in
        /// memory and returns it. ToArray still works after the stream is closed.
        /// </summary>
        private byte[] DecryptFileToByteArray(string inputFile, FileCryptoAction direction)
        {
            byte[] temporaryBuffer = new byte[4097];
            Int64 filePosition = 0;
            CryptoStream cs;

            AesManaged aes = new AesManaged();


            byte[] aesKey = CreateKey(FinanceDocumentKey);
            byte[] aesIv = CreateIv(FinanceDocumentKey);

            MemoryStream xMemOutput = new MemoryStream();
            FileStream fsInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read);
            xMemOutput.SetLength(0);

            Int64 fileLength = fsInput.Length;
            switch (direction)
            {
                case FileCryptoAction.Encrypt:
                    cs = new CryptoStream(xMemOutput, aes.CreateEncryptor(aesKey, aesIv), CryptoStreamMode.Write);
                    break;
                case FileCryptoAction.Decrypt:
                    cs = new CryptoStream(xMemOutput, aes.CreateDecryptor(aesKey, aesIv), CryptoStreamMode.Write);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }

            do
            {
                int xReadTotal = fsInput.Read(temporaryBuffer, 0, 4096);

                cs.Write(temporaryBuffer, 0, xReadTotal);

                filePosition = filePosition + Convert.ToInt64(xReadTotal);

            } while (filePosition < fileLength);

            cs.Close();
            fsInput.Close();
            xMemOutput.Close();

            return xMemOutput.ToArray();
        }

        /// <summary>
        /// The key is the first 32 bytes of the SHA-512 hash of the password's characters, so the
        /// same password always gives the same key.
        /// </summary>
        private static byte[] CreateKey(string password)
        {
            char[] pwCharcacters = password.ToCharArray();
            byte[] pwCharcactersByte = new byte[pwCharcacters.GetUpperBound(0) + 1];

            for (int i = 0; i <= pwCharcacters.GetUpperBound(0); i++)
            {
                // Each character must fit in one byte; Convert.ToByte throws OverflowException for
                // values above 255.
                pwCharcactersByte[i] = Convert.ToByte(pwCharcacters[i]);
            }

            SHA512Managed sha512 = new SHA512Managed();

            var hash = sha512.ComputeHash(pwCharcactersByte);

            byte[] key = new byte[32];

            for (int i = 0; i <= 31; i++)
            {
                key[i] = hash[i];
            }

            return key;
        }

        /// <summary>
        /// The IV is bytes 32 to 47 of the same SHA-512 hash, so it never overlaps the key bytes.
        /// </summary>
        private static byte[] CreateIv(string password)
        {
            char[] pwCharcacters = password.ToCharArray();
            byte[] pwCharcactersByte = new byte[pwCharcacters.GetUpperBound(0) + 1];

            for (int i = 0; i <= pwCharcacters.GetUpperBound(0); i++)
            {
                pwCharcactersByte[i] = Convert.ToByte(pwCharcacters[i]);
            }

            SHA512Managed sha512 = new SHA512Managed();

            var hash = sha512.ComputeHash(pwCharcactersByte);

            byte[] iv = new byte[16];

            for (int i = 32; i <= 47; i++)
            {
                iv[i - 32] = hash[i];
            }
            return iv;
        }
    }
}
