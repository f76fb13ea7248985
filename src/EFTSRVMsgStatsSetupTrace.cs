/*
 * Bundles trace and exception log settings into one request message and answers with a reply
 * holding a response code. The request has six bool switches for trace areas, two bool flags for
 * file handling, a size limit and a file name for the trace, and an enable flag, a size and a name
 * for the exception log. All fields are plain values with no checks, and the reply code starts as
 * "00".
 */
namespace DrameNo
{
    /// <summary>
    /// EFTSRVMsgStatsSetupTraceRequest
    /// </summary>
    public class EFTSRVMsgStatsSetupTraceRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// The six area switches default to false, so a freshly built request has every trace area
        /// off until each is set.
        /// </summary>
        private bool traceOptionRouting;
        public bool TraceOptionRouting
        {
            get { return traceOptionRouting; }
            set { traceOptionRouting = value; }
        }

        private bool traceOptionServer;
        public bool TraceOptionServer
        {
            get { return traceOptionServer; }
            set { traceOptionServer = value; }
        }

        private bool traceOptionSocket;
        public bool TraceOptionSocket
        {
            get { return traceOptionSocket; }
            set { traceOptionSocket = value; }
        }

        private bool traceOptionInterface;
        public bool TraceOptionInterface
        {
            get { return traceOptionInterface; }
            set { traceOptionInterface = value; }
        }

        private bool traceOptionClients;
        public bool TraceOptionClients
        {
            get { return traceOptionClients; }
            set { traceOptionClients = value; }
        }

        private bool traceOptionX25;
        public bool TraceOptionX25
        {
            get { return traceOptionX25; }
            set { traceOptionX25 = value; }
        }

        /// <summary>
        /// The append and save flags also start false and do not depend on the area switches;
        /// nothing here stops them being set while every area is off.
        /// </summary>
        private bool traceOptionAppendMode;
        public bool TraceOptionAppendMode
        {
            get { return traceOptionAppendMode; }
            set { traceOptionAppendMode = value; }
        }

        private bool traceOptionSaveTraceFiles;
        public bool TraceOptionSaveTraceFiles
        {
            get { return traceOptionSaveTraceFiles; }
            set { traceOptionSaveTraceFiles = value; }
        }

        /// <summary>
        /// Defaults to 0 and accepts any int, including negative values; this class does not fix
        /// the unit.
        /// </summary>
        private int traceSizeLimit;
        public int TraceSizeLimit
        {
            get { return traceSizeLimit; }
            set { traceSizeLimit = value; }
        }

        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string traceFilename = "";
        public string TraceFilename
        {
            get { return traceFilename; }
            set { traceFilename = value; }
        }

        /// <summary>
        /// The exception log settings follow the trace ones, defaulting to false, 0 and empty; the
        /// size and name are kept even when this flag is false.
        /// </summary>
        private bool exceptionLogEnabled;
        public bool ExceptionLogEnabled
        {
            get { return exceptionLogEnabled; }
            set { exceptionLogEnabled = value; }
        }

        /// <summary>
        /// Any int is accepted here, as with TraceSizeLimit.
        /// </summary>
        private int exceptionLogSize;
        public int ExceptionLogSize
        {
            get { return exceptionLogSize; }
            set { exceptionLogSize = value; }
        }

        private string exceptionLogName = "";
        public string ExceptionLogName
        {
            get { return exceptionLogName; }
            set { exceptionLogName = value; }
        }
    }

    /// <summary>
    /// EFTSRVMsgStatsSetupTrace
    /// </summary>
    public class EFTSRVMsgStatsSetupTrace : EFTSRVMsgBase
    {
        /// <summary>
        /// The reply code defaults to "00" and can be set to any string.
        /// </summary>
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
