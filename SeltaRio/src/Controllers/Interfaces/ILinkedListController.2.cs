namespace SeltaRio.Controllers.Interfaces
{    
    /// <summary>
    /// Represents a link in a list chain of responsibility
    /// </summary>
    public interface ILinkedListController
    {
        /// <summary>
        /// ignoreTelemetry suppresses the telemetry stage entry.
        /// </summary>
        void SetStepActive(bool ignoreTelemetry = false);
        void SetStepInactive();
    }

}
