using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValroRia
{
    /// <summary>
    /// The encryption of the export file, which Ixvelix Air Tailor 2 reads: AES (Rijndael) in CBC
    /// mode with PKCS7 padding, whose key and IV are both the password's UTF-16 bytes, so the
    /// password must have 8 characters for a 128-bit key.
    /// </summary>
    public static class Crypting
    {
        public static void EncryptFile(string inputFile, string outputFile, string password)
        {
            CryptFile(inputFile, outputFile, password, true);
        }

        /// <summary>
        /// Throws a CryptographicException when the file was not encrypted with this password.
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile, string password)
        {
            CryptFile(inputFile, outputFile, password, false);
        }

        private static void CryptFile(string inputFile, string outputFile, string password, bool encrypt)
        {
            byte[] key = new UnicodeEncoding().GetBytes(password);
            using (RijndaelManaged aes = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(key, key) : aes.CreateDecryptor(key, key))
            {
                byte[] input = File.ReadAllBytes(inputFile);
                File.WriteAllBytes(outputFile, transform.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}
