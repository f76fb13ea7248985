/*
 * Carries a list of EFTSRVLine records that starts empty; the setter keeps the caller's list
 * itself, not a copy.
 */
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRVMsgStatsLineList : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsLineList()
        {
        }

        private List<EFTSRVLine> lines = new List<EFTSRVLine>();

        public List<EFTSRVLine> Lines
        {
            get
            {
                return lines;
            }
            set
            {
                lines = value;
            }
        }
    }
}
