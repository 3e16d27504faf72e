/*
 * The stop-collector-run dialog: ShowDialog returns true when the user stops the run.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.StopCollectorRun
{
    public interface IStopCollectorRunView : IModalWindow
    {
    }
}
