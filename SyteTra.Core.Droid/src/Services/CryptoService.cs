/*
 * Encrypts and decrypts text with AES for the core. GetEncryptionKey builds the key text from the
 * host of a URL, GetEncryptionSalt returns a fixed salt, and CreateAes derives both the AES key
 * and the IV from them. Encrypt returns Base64 of the cipher bytes, and Decrypt expects that
 * Base64. Text only round-trips when both calls get the same key text and salt.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(CryptoService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding; key and IV come from the key text and salt through
    /// Rfc2898DeriveBytes (1000 rounds): the first 32 bytes are the key, the next 16 the IV.
    /// </summary>
    public class CryptoService : ICryptoService
    {
        /// <summary>
        /// Only the host counts, so two URLs on the same host with different paths or schemes give
        /// the same key text. new Uri throws on a relative or malformed url.
        /// </summary>
        public string GetEncryptionKey(string url) => "SyteTraKey:" + new Uri(url).Host;

        public byte[] GetEncryptionSalt(string url) => Encoding.UTF8.GetBytes("SyteTraSalt");

        public string Encrypt(string PlainText, string EncryptionKey, byte[] EncryptionSalt)
        {
            using (var aes = CreateAes(EncryptionKey, EncryptionSalt))
            using (var encryptor = aes.CreateEncryptor())
            {
                var plainBytes = Encoding.UTF8.GetBytes(PlainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        public string Decrypt(string EncryptedText, string EncryptionKey, byte[] EncryptionSalt)
        {
            using (var aes = CreateAes(EncryptionKey, EncryptionSalt))
            using (var decryptor = aes.CreateDecryptor())
            {
                var cipherBytes = Convert.FromBase64String(EncryptedText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static Aes CreateAes(string key, byte[] salt)
        {
            using (var derived = new Rfc2898DeriveBytes(key, salt, 1000))
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // Both GetBytes calls read one continuing stream from the same derivation, so key
                // first and IV second is required: swapping them would change both values, and
                // existing cipher text would no longer decrypt.
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
                return aes;
            }
        }
    }
}
