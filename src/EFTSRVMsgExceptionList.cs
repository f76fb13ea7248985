/*
 * Carries a list of EFTSRVException records that starts empty; the setter keeps the caller's list
 * itself, so it can even become null.
 */
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRVMsgExceptionList : EFTSRVMsgBase
    {
        public EFTSRVMsgExceptionList()
        {
        }

        private List<EFTSRVException> exceptions = new List<EFTSRVException>();

        public List<EFTSRVException> Exceptions
        {
            get
            {
                return exceptions;
            }
            set
            {
                exceptions = value;
            }
        }
    }
}
