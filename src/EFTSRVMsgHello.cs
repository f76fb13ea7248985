/*
 * Adds one host identification string, empty until set, to the base header fields.
 */
namespace DrameNo
{
    public class EFTSRVMsgHello : EFTSRVMsgBase
    {
        public EFTSRVMsgHello()
        {
        }

        private string hostIdent = "";

        public string HostIdent
        {
            get
            {
                return hostIdent;
            }
            set
            {
                hostIdent = value;
            }
        }
    }
}
