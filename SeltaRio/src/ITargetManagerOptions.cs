/*
 * Exposes a single read-write option saying whether applications are captured.
 */
namespace SeltaRio
{
    public interface ITargetManagerOptions
    {
        bool CaptureApplications { get; set; }
    }
}
