/*
 * Options holding a settable flag for capturing applications.
 */
namespace SeltaRio
{
    public interface ITargetManagerOptions
    {
        bool CaptureApplications { get; set; }
    }
}
