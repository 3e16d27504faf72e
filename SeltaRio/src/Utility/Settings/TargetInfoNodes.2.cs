/*
 * Lists target nodes: address, username, password and the VM performance flag.
 */
namespace SeltaRio.Utility.Settings
{
    public enum TargetInfoNodes
    {
        None,
        Address,
        Username,
        Password,
        GetVMPerformance
    }
}
