/*
 * Carries a link management reply on top of the base header fields: a response code and text, a
 * link status, an interface status and a ready flag, all plain settable values.
 */
namespace DrameNo
{
    public class EFTSRVMsgLinkManagement : EFTSRVMsgBase
    {
        private string responseCode = "";
        /// <summary>
        /// Both statuses start at ERROR and the ready flag at false, so a message whose fields were
        /// never filled in reads as a failed link that is not ready.
        /// </summary>
        private LinkStatusEnum linkStatus = LinkStatusEnum.ERROR;
        private InterfaceStatusEnum interfaceStatus = InterfaceStatusEnum.ERROR;
        private bool readyFlag = false;
        private string responseText = "";

        public EFTSRVMsgLinkManagement()
        {
        }

        public string ResponseCode
        {
            get
            {
                return responseCode;
            }
            set
            {
                responseCode = value;
            }
        }

        public LinkStatusEnum LinkStatus
        {
            get
            {
                return linkStatus;
            }
            set
            {
                linkStatus = value;
            }
        }

        public InterfaceStatusEnum InterfaceStatus
        {
            get
            {
                return interfaceStatus;
            }
            set
            {
                interfaceStatus = value;
            }
        }

        public bool ReadyFlag
        {
            get
            {
                return readyFlag;
            }
            set
            {
                readyFlag = value;
            }
        }

        public string ResponseText
        {
            get
            {
                return responseText;
            }
            set
            {
                responseText = value;
            }
        }
    }
}
