/*
 * Contract for a retry dialog's title, error text and three buttons. It also requires the modal
 * events, whose Yes and Cancel outcomes the dialog reports, and disposal.
 */
using SeltaRio.Controls.Modals;
using System;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RetryErrorMessage
{
    public interface IRetryErrorMessageViewModel : IModalViewModel, IDisposable
    {
        string Title { get; set; }
        string Error { get; set; }

        Utility.CustomObjects.ButtonObject YesButton { get; set; }
        Utility.CustomObjects.ButtonObject CancelButton { get; set; }
        Utility.CustomObjects.ButtonObject QuitButton { get; set; }
    }
}
