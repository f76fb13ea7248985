/*
 * Carries an EFTSRVLink together with a separate OriginalLinkName string, and a reply whose
 * response code defaults to "00".
 */
namespace DrameNo
{
    //EFTSRVMsgStatsInsertLinkRequest
    public class EFTSRVMsgStatsInsertLinkRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// Each request creates a fresh EFTSRVLink, so Link is not null unless a setter assigns
        /// null; the setter keeps the given reference, so later changes to that object show
        /// through.
        /// </summary>
        private EFTSRVLink link = new EFTSRVLink();
        public EFTSRVLink Link
        {
            get { return link; }
            set { link = value; }
        }

        /// <summary>
        /// Defaults to empty; how an empty or differing name is treated is left to whoever reads
        /// the message.
        /// </summary>
        private string originalLinkName = "";
        public string OriginalLinkName
        {
            get { return originalLinkName; }
            set { originalLinkName = value; }
        }
    }

    //EFTSRVMsgStatsInsertLink
    public class EFTSRVMsgStatsInsertLink : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
