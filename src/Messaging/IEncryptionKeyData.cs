namespace DrameNo.Messaging
{
    /// <summary>
    /// The data that an IEncryption generates its key from.
    /// </summary>
    public interface IEncryptionKeyData
    {
    }
}
