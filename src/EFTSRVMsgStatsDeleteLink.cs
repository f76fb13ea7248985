/*
 * Pairs a delete request that names a link by string with a reply holding only a response code
 * that starts as "00". Neither class checks its values.
 */
namespace DrameNo
{
    //EFTSRVMsgStatsDeleteLinkRequest
    public class EFTSRVMsgStatsDeleteLinkRequest : EFTSRVMsgBase
    {
        private string linkName = "";
        public string LinkName
        {
            get { return linkName; }
            set { linkName = value; }
        }

        /// <summary>
        /// This is the only constructor, so callers must supply the name; a null argument is stored
        /// as is, replacing the empty default.
        /// </summary>
        public EFTSRVMsgStatsDeleteLinkRequest(string linkName)
        {
            this.linkName = linkName;
        }
    }

    //EFTSRVMsgStatsDeleteLink
    public class EFTSRVMsgStatsDeleteLink : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
