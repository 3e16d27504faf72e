/*
 * Switches a wizard step active or inactive; activation can optionally skip telemetry, which is
 * false by default.
 */
namespace SeltaRio.Controllers.Interfaces
{
    public interface ILinkedListController
    {
        void SetStepActive(bool ignoreTelemetry = false);
        void SetStepInactive();
    }
}
