/*
 * Pairs a delete request that names a route by string with a reply holding only a response code
 * that starts as "00". Neither class checks its values.
 */
namespace DrameNo
{
    //EFTSRVMsgStatsDeleteRouteRequest
    public class EFTSRVMsgStatsDeleteRouteRequest : EFTSRVMsgBase
    {
        private string routeName = "";
        public string RouteName
        {
            get { return routeName; }
            set { routeName = value; }
        }

        /// <summary>
        /// This is the only constructor, so callers must supply the name; a null argument is stored
        /// as is, replacing the empty default.
        /// </summary>
        public EFTSRVMsgStatsDeleteRouteRequest(string routeName)
        {
            this.routeName = routeName;
        }
    }

    //EFTSRVMsgStatsDeleteRoute
    public class EFTSRVMsgStatsDeleteRoute : EFTSRVMsgBase
    {
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
