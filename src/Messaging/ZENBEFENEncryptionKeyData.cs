/*
 * Holds a stan and serial number pair, set together by the constructor and exposed as public
 * fields.
 */
namespace DrameNo.Messaging
{
	public class ZENBEFENEncryptionKeyData : IEncryptionKeyData
	{

		public  uint					stan;
		public  uint					serialNumber;


		public ZENBEFENEncryptionKeyData(uint stan, uint serialNumber)
		{
			this.stan           = stan;
			this.serialNumber   = serialNumber;
		}
	}
}
