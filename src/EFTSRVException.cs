/*
 * Records one exception event: when it happened, its name, its type and a numeric error code;
 * EFTSRVMsgExceptionList carries a list of these.
 */
using System;

namespace DrameNo
{
    public class EFTSRVException
    {
        public EFTSRVException()
        {
        }

        /// <summary>
        /// DateTime.MinValue and SEND_FAIL are only defaults, so a new record reads as a send
        /// failure at the earliest possible time until the caller sets both.
        /// </summary>
        private DateTime exWhen = DateTime.MinValue;
        private string exName = "";
        private ExceptionTypeEnum exType = ExceptionTypeEnum.SEND_FAIL;
        private int cnpError = 0;

        public System.DateTime ExceptionWhen
        {
            get
            {
                return exWhen;
            }
            set
            {
                exWhen = value;
            }
        }

        public string ExceptionName
        {
            get
            {
                return exName;
            }
            set
            {
                exName = value;
            }
        }

        public ExceptionTypeEnum ExceptionType
        {
            get
            {
                return exType;
            }
            set
            {
                exType = value;
            }
        }

        public int CNPError
        {
            get
            {
                return cnpError;
            }
            set
            {
                cnpError = value;
            }
        }


    }
}
