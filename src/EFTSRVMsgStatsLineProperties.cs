/*
 * Carries a single EFTSRVLine, a default line with an empty name until the setter stores the
 * caller's instance.
 */
namespace DrameNo
{
    public class EFTSRVMsgStatsLineProperties : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsLineProperties()
        {
        }

        private EFTSRVLine line = new EFTSRVLine();

        public EFTSRVLine Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }
    }
}
