/*
 * Contract for deriving a key from key data, computing MACs, and encrypting or decrypting byte
 * arrays.
 */
namespace DrameNo.Messaging
{
    public interface IEncryption
    {
        void GenerateKey(IEncryptionKeyData keyData);

        byte[] GenerateMAC(byte[] message);

        byte[] Encrypt(byte[] message);

        byte[] Decrypt(byte[] message);
    }
}
