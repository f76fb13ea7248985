/*
 * Carries a list of EFTSRVLink records that starts empty; the setter keeps the caller's list
 * itself, not a copy.
 */
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRVMsgStatsLinkList : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsLinkList()
        {
        }

        private List<EFTSRVLink> links = new List<EFTSRVLink>();

        public List<EFTSRVLink> Links
        {
            get
            {
                return links;
            }
            set
            {
                links = value;
            }
        }
    }
}
