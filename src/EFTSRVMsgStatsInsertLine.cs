/*
 * Carries an EFTSRVLine together with a separate OriginalLineName string, and a reply whose
 * response code defaults to "00".
 */
namespace DrameNo
{
    //EFTSRVMsgStatsInsertLineRequest
    public class EFTSRVMsgStatsInsertLineRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// Each request creates a fresh EFTSRVLine, so Line is not null unless a setter assigns
        /// null; the setter keeps the given reference, so later changes to that object show
        /// through.
        /// </summary>
        private EFTSRVLine line = new EFTSRVLine();
        public EFTSRVLine Line
        {
            get { return line; }
            set { line = value; }
        }

        /// <summary>
        /// Defaults to empty; how an empty or differing name is treated is left to whoever reads
        /// the message.
        /// </summary>
        private string originalLineName = "";
        public string OriginalLineName
        {
            get { return originalLineName; }
            set { originalLineName = value; }
        }
    }

    //EFTSRVMsgStatsInsertLine
    public class EFTSRVMsgStatsInsertLine : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
