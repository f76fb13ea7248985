/*
 * Carries a raw byte payload besides the base header fields; the array starts null and is stored
 * by reference, not copied.
 */
namespace DrameNo
{
    public class EFTSRVMsgAS2805 : EFTSRVMsgBase
    {
        public EFTSRVMsgAS2805()
        {
        }

        private byte[] as2805Msg;

        public byte[] AS2805Msg
        {
            get
            {
                return as2805Msg;
            }
            set
            {
                as2805Msg = value;
            }
        }
    }
}
