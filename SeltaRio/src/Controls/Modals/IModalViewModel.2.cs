/*
 * Disposable modal view model with Yes, No and Cancel click events.
 */
using System;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Controls.Modals
{
    public interface IModalViewModel : IDisposable
    {
        event EventHandler YesClicked;
        event EventHandler NoClicked;
        event EventHandler CancelClicked;
    }
}
