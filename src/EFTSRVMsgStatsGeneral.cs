/*
 * Carries one EFTSRVStats object, created fresh with each message and replaceable through the
 * setter.
 */
namespace DrameNo
{
    public class EFTSRVMsgStatsGeneral : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsGeneral()
        {
        }

        private EFTSRVStats stats = new EFTSRVStats();

        public EFTSRVStats Stats
        {
            get
            {
                return stats;
            }
            set
            {
                stats = value;
            }
        }
    }
}
