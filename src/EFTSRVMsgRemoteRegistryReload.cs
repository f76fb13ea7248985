/*
 * Adds nothing to the base header fields; only its type sets it apart.
 */
namespace DrameNo
{
    public class EFTSRVMsgRemoteRegistryReload : EFTSRVMsgBase
    {
        public EFTSRVMsgRemoteRegistryReload()
        {
        }
    }
}
