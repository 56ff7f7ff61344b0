/*
 * Declares a key and salt lookup by URL; the key and salt are then passed to string encryption and
 * decryption.
 */
namespace SyteTra.Core.Interfaces
{
    public interface ICryptoService
    {
		string GetEncryptionKey(string url);

		byte[] GetEncryptionSalt(string url);

		string Encrypt(string PlainText, string EncryptionKey, byte[] EncryptionSalt);

		string Decrypt(string EncryptedText, string EncryptionKey, byte[] EncryptionSalt);
	}
}
