/*
 * Holds a request with a reset command string and a reply with a response code; both are plain
 * settable strings that start as "00".
 */
namespace DrameNo
{
    //EFTSRVMsgStatsResetStatisticsRequest
    public class EFTSRVMsgStatsResetStatisticsRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// The command is free text with no range check, so a request sent without setting it
        /// carries "00".
        /// </summary>
        private string resetCommand = "00";
        public string ResetCommand
        {
            get { return resetCommand; }
            set { resetCommand = value; }
        }
    }
    
    //EFTSRVMsgStatsResetStatistics
    public class EFTSRVMsgStatsResetStatistics:EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
