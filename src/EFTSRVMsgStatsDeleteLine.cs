/*
 * Pairs a delete request that names a line by string with a reply holding only a response code
 * that starts as "00". Neither class checks its values.
 */
namespace DrameNo
{
    //EFTSRVMsgStatsDeleteLineRequest
    public class EFTSRVMsgStatsDeleteLineRequest : EFTSRVMsgBase
    {
        private string lineName = "";
        public string LineName
        {
            get { return lineName; }
            set { lineName = value; }
        }

        /// <summary>
        /// This is the only constructor, so callers must supply the name; a null argument is stored
        /// as is, replacing the empty default.
        /// </summary>
        public EFTSRVMsgStatsDeleteLineRequest(string lineName)
        {
            this.lineName = lineName;
        }
    }

    //EFTSRVMsgStatsDeleteLine
    public class EFTSRVMsgStatsDeleteLine : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
