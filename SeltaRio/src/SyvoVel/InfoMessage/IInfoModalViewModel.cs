/*
 * Backs a simple information dialog with a title, an info message and one primary button; it
 * raises property changes and is disposable like the other modal view models.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;
using System.ComponentModel;

namespace SeltaRio.SyvoVel.InfoMessage
{
    public interface IInfoModalViewModel
        : IModalViewModel,
          IDisposable,
          INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the info.
        /// </summary>
        string Info { get; set; }

        /// <summary>
        /// Gets or sets the primary button.
        /// </summary>
        ButtonObject PrimaryButton { get; set; }
    }
}
