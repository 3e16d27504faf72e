/*
 * Drives the dialog that shows servers found by an Active Directory search, one selectable row per
 * server with its name and operating system. Results holds the rows. ToggleResultIsSelected
 * changes one row's selection and ToggleAllResultsSelected changes all of them, alongside the
 * AllResultsSelected flag. OK and Cancel close the dialog, and property changes notify the bound
 * view.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ADSearchResults
{
    /// <summary>
    /// Rows use the ADSearchResults IServerRowViewModel, which carries an operating system string;
    /// the ImportServerList namespace has a separate row type with the same name that has Windows
    /// and Linux flags instead.
    /// </summary>
    public interface IADSearchResultsViewModel
    : IModalViewModel,
      IDisposable,
      INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the localized notes paragraph.
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all
        /// discovery results are selected.
        /// </summary>
        bool AllResultsSelected { get; set; }

        /// <summary>
        /// Gets or sets the server name column header.
        /// </summary>
        string ServerNameColumnHeader { get; set; }

        /// <summary>
        /// Gets or sets the operating system column header.
        /// </summary>
        string OperatingSystemColumnHeader { get; set; }

        /// <summary>
        /// Gets or sets the search results as a property.
        /// </summary>
        ObservableCollection<IServerRowViewModel> Results { get; set; }

        /// <summary>
        /// Gets or sets the OK button text.
        /// </summary>
        string OkButtonText { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the Toggle search results item command.
        /// </summary>
        ICommand ToggleResultIsSelected { get; set; }

        /// <summary>
        /// Gets or sets the Toggle all search results command.
        /// </summary>
        ICommand ToggleAllResultsSelected { get; set; }

        /// <summary>
        /// Gets or sets the proceed command.
        /// </summary>
        ICommand OK { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        ICommand Cancel { get; set; }
    }
}
