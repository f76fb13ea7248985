/*
 * Adds a single exception count, zero until set, to the base header fields.
 */
namespace DrameNo
{
    public class EFTSRVMsgExceptionCount : EFTSRVMsgBase
    {
        public EFTSRVMsgExceptionCount()
        {
        }

        private int exceptionCount = 0;

        public int ExceptionCount
        {
            get
            {
                return exceptionCount;
            }
            set
            {
                exceptionCount = value;
            }
        }
    }
}
