/*
 * Implements ITargetManagerOptions with a single settable flag for capturing applications.
 */
namespace SeltaRio
{
    public class TargetManagerOptions : ITargetManagerOptions
    {
        public bool CaptureApplications { get; set; }
    }
}
