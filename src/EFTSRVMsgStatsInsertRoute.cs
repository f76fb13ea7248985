/*
 * Carries an EFTSRVRoute together with a separate OriginalRouteName string, and a reply whose
 * response code defaults to "00".
 */
namespace DrameNo
{
    //EFTSRVMsgStatsInsertRouteRequest
    public class EFTSRVMsgStatsInsertRouteRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// Each request creates a fresh EFTSRVRoute, so Route is not null unless a setter assigns
        /// null; the setter keeps the given reference, so later changes to that object show
        /// through.
        /// </summary>
        private EFTSRVRoute route = new EFTSRVRoute();
        public EFTSRVRoute Route
        {
            get { return route; }
            set { route = value; }
        }

        /// <summary>
        /// Defaults to empty; how an empty or differing name is treated is left to whoever reads
        /// the message.
        /// </summary>
        private string originalRouteName = "";
        public string OriginalRouteName
        {
            get { return originalRouteName; }
            set { originalRouteName = value; }
        }
    }

    //EFTSRVMsgStatsInsertRoute
    public class EFTSRVMsgStatsInsertRoute : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
