/*
 * Per-target setting node names such as Address and Password. None is 0.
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
