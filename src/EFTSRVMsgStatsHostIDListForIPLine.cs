/*
 * Holds a request naming a line and a reply that returns a response code plus a list of
 * EFTSRVLine.IPLineHostID entries. The reply starts with an empty list, so readers can enumerate
 * it without a null check unless the setter is given null.
 */
using System.Collections.Generic;

namespace DrameNo
{
    //EFTSRVMsgStatsHostIDListForIPLineRequest
    public class EFTSRVMsgStatsHostIDListForIPLineRequest : EFTSRVMsgBase
    {
        private string lineName = "";
        public string LineName
        {
            get { return lineName; }
            set { lineName = value; }
        }


        /// <summary>
        /// This is the only constructor, so the line name must be passed in.
        /// </summary>
        public EFTSRVMsgStatsHostIDListForIPLineRequest(string lineName)
        {
            this.lineName = lineName;
        }
    }

    //EFTSRVMsgStatsHostIDListForIPLine
    public class EFTSRVMsgStatsHostIDListForIPLine : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }

        /// <summary>
        /// The setter replaces the list reference rather than copying it, so the caller and the
        /// message then share one list.
        /// </summary>
        private List<EFTSRVLine.IPLineHostID> ipLineHostIDList = new List<EFTSRVLine.IPLineHostID>();
        public List<EFTSRVLine.IPLineHostID> IpLineHostIDList
        {
            get { return ipLineHostIDList; }
            set { ipLineHostIDList = value; }
        }
    }
}
