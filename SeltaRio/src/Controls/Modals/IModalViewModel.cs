/*
 * Disposable modal view model that raises Yes, No and Cancel click events for listeners to
 * subscribe to.
 */
using System;

namespace SeltaRio.Controls.Modals
{
    public interface IModalViewModel : IDisposable
    {
        event EventHandler YesClicked;
        event EventHandler NoClicked;
        event EventHandler CancelClicked;
    }
}
