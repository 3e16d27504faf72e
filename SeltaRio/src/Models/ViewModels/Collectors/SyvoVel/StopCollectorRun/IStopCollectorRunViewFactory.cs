/*
 * Builds the stop-collector-run view for a given exit code.
 */
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.StopCollectorRun
{
    public interface IStopCollectorRunViewFactory
    {
        IStopCollectorRunView Get(ExitCodes exitCode);
    }
}
