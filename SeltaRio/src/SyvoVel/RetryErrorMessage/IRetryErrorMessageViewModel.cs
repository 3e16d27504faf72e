/*
 * Backs an error dialog that offers a retry: title and error text with yes, cancel and quit
 * buttons. Unlike the plain error view model it has no technical details section and does not
 * extend INotifyPropertyChanged.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;

namespace SeltaRio.SyvoVel.RetryErrorMessage
{
    public interface IRetryErrorMessageViewModel
        : IModalViewModel,
          IDisposable
    {
        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        string Error { get; set; }

        /// <summary>
        /// Gets or sets the yes button.
        /// </summary>
        ButtonObject YesButton { get; set; }

        /// <summary>
        /// Gets or sets the cancel button.
        /// </summary>
        ButtonObject CancelButton { get; set; }

        /// <summary>
        /// Gets or sets the Quit Button.
        /// </summary>
        ButtonObject QuitButton { get; set; }
    }
}
