/*
 * Returns an IStopCollectorRunView for a given ExitCodes value, so the view can differ for each
 * code.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.StopCollectorRun {
    public interface IStopCollectorRunViewFactory {
        IStopCollectorRunView Get(ExitCodes exitCode);
    }
}
