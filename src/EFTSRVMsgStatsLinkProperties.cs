/*
 * Carries a single EFTSRVLink, built by its parameterless constructor, until the setter stores the
 * caller's instance.
 */
namespace DrameNo
{
    public class EFTSRVMsgStatsLinkProperties : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsLinkProperties()
        {
        }

        private EFTSRVLink link = new EFTSRVLink();

        public EFTSRVLink Link
        {
            get
            {
                return link;
            }
            set
            {
                link = value;
            }
        }
    }
}
