/*
 * Carries a list of EFTSRVRoute records that starts empty; the setter keeps the caller's list
 * itself, not a copy.
 */
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRVMsgStatsRouteList : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsRouteList()
        {
        }

        private List<EFTSRVRoute> routes = new List<EFTSRVRoute>();

        public List<EFTSRVRoute> Routes
        {
            get
            {
                return routes;
            }
            set
            {
                routes = value;
            }
        }
    }
}
