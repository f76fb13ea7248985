/*
 * Carries a registry value reply on top of the base header fields: whether the value exists, its
 * data as a string, and a length.
 */
namespace DrameNo
{
    public class EFTSRVMsgRemoteRegistry : EFTSRVMsgBase
    {
        private string respData = "";
        /// <summary>
        /// RespLength is stored on its own and not derived from RespData, so setting one leaves the
        /// other unchanged.
        /// </summary>
        private int respLength = 0;
        private bool valueExists = false;

        public EFTSRVMsgRemoteRegistry()
        {
        }

        public bool ValueExists
        {
            get
            {
                return valueExists;
            }
            set
            {
                valueExists = value;
            }
        }

        public int RespLength
        {
            get
            {
                return respLength;
            }
            set
            {
                respLength = value;
            }
        }

        public string RespData
        {
            get
            {
                return respData;
            }
            set
            {
                respData = value;
            }
        }
    }
}
