/*
 * Backs the error dialog. It holds the title and error text, primary, help and quit buttons, a
 * collapsible technical details box, an optional list of strings and an ignore-future-errors
 * checkbox. Each optional section has its own Show flag, a NotifyObject<bool>, next to its
 * content.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SeltaRio.SyvoVel.ErrorMessage
{
    public interface IErrorMessageViewModel
        : IModalViewModel,
          IDisposable,
          INotifyPropertyChanged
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
        /// Gets or sets the primary button.
        /// </summary>
        ButtonObject PrimaryButton { get; set; }

        /// <summary>
        /// Gets or sets the help button object
        /// </summary>
        ButtonObject HelpButton { get; set; }

        /// <summary>
        /// Gets or sets the Quit Button.
        /// </summary>
        ButtonObject QuitButton { get; set; }

        /// <summary>
        /// Text box holding the technical details; it works together with ShowTechDetails,
        /// TechDetailsDropDownTitle and TechDetailsIsExpanded.
        /// </summary>
        TextBoxObject TechDetails { get; set; }

        NotifyObject<bool> ShowTechDetails { get; set; }

        NotifyObject<string> TechDetailsDropDownTitle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tech details drop-down is expanded.
        /// </summary>
        NotifyObject<bool> TechDetailsIsExpanded { get; set; }

        ButtonObject ExpandTechDetailsButton { get; set; }

        /// <summary>
        /// Strings for the list section, paired with the ShowList flag.
        /// </summary>
        ObservableCollection<string> MyList { get; set; }

        NotifyObject<bool> ShowList { get; set; }

        /// <summary>
        /// Checkbox paired with the ShowIgnoreFutureErrors flag.
        /// </summary>
        CheckBoxObject IgnoreFutureErrors { get; set; }

        NotifyObject<bool> ShowIgnoreFutureErrors { get; set; }
    }
}
