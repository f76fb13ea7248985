/*
 * Declares only a reply message derived from EFTSRVMsgBase, whose sole data is a response code
 * that starts as "00" and can be set to any string.
 */
namespace DrameNo
{
    //EFTSRVMsgStatsStartStopLine    
    public class EFTSRVMsgStatsStartStopLine : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
