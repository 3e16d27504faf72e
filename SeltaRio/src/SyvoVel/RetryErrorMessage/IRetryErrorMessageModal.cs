/*
 * The retry prompt: ShowDialog returns true when the user chose to retry.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.RetryErrorMessage
{
    public interface IRetryErrorMessageModal : IModalWindow
    {
    }
}
