/*
 * Adds only a version string, empty until set, to the base header fields.
 */
namespace DrameNo
{
    public class EFTSRVMsgConnectResp : EFTSRVMsgBase
    {
        public EFTSRVMsgConnectResp()
        {
        }

        private string eftsrvVersion = "";

        public string EFTSRVVersion
        {
            get
            {
                return eftsrvVersion;
            }
            set
            {
                eftsrvVersion = value;
            }
        }
    }
}
