/*
 * Backs the waiting dialog with only a localized title and message; it does not extend
 * INotifyPropertyChanged.
 */
using SeltaRio.Controls.Modals;
using System;

namespace SeltaRio.SyvoVel.PleaseWait
{
    public interface IPleaseWaitModalViewModel
        : IModalViewModel,
          IDisposable
    {
        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        string Message { get; set; }
    }
}
