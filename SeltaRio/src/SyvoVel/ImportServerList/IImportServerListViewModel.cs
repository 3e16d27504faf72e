/*
 * Drives the import dialog. The OpenFile command works with FilePathText for the list file, and
 * Results holds one row per server, each of which can be selected and marked Windows or Linux.
 * Toggle commands and the AllServersSelected, AllWindowsSelected and AllLinuxSelected flags act on
 * every row at once. SelectedServers gives the chosen rows, and OK or Cancel closes the dialog.
 */
using SeltaRio.Controls.Modals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ImportServerList
{
    /// <summary>
    /// Rows are the ImportServerList IServerRowViewModel with Windows and Linux flags, not the
    /// Active Directory row type.
    /// </summary>
    public interface IImportServerListViewModel
    : IModalViewModel,
      IDisposable,
      INotifyPropertyChanged
    {
        /// <summary>
        /// Get-only here, so through this interface the collection is changed in place, never
        /// replaced.
        /// </summary>
        ObservableCollection<IServerRowViewModel> Results { get; }

        /// <summary>
        /// Read-only list of the chosen rows, the same type that IImportServerListModal exposes as
        /// its result.
        /// </summary>
        IReadOnlyList<IServerRowViewModel> SelectedServers { get; }

        /// <summary>
        /// Gets or sets the selection status of all servers.
        /// </summary>
        bool AllServersSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all servers are marked as Windows.
        /// </summary>
        bool AllWindowsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all servers are marked as Linux.
        /// </summary>
        bool AllLinuxSelected { get; set; }

        string FilePathText { get; set; }

        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the localized notes paragraph.
        /// </summary>
        string Notes { get; set; }

        string FileButtonText { get; set; }

        /// <summary>
        /// Gets or sets the server name column header.
        /// </summary>
        string ServerNameColumnHeader { get; set; }

        /// <summary>
        /// Gets or sets the windows column header.
        /// </summary>
        string WindowsColumnHeader { get; set; }

        /// <summary>
        /// Gets or sets the linux column header.
        /// </summary>
        string LinuxColumnHeader { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the OK button text.
        /// </summary>
        string OkButtonText { get; set; }

        /// <summary>
        /// Gets or sets the Toggle discovery results item command.
        /// </summary>
        ICommand ToggleResultIsSelected { get; set; }

        /// <summary>
        /// Gets or sets the Toggle all discovery results command.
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

        ICommand OpenFile { get; set; }

        /// <summary>
        /// SelectAllWindows and SelectAllLinux go with AllWindowsSelected and AllLinuxSelected to
        /// mark every row's operating system at once.
        /// </summary>
        ICommand SelectAllWindows { get; set; }

        ICommand SelectAllLinux { get; set; }

        /// <summary>
        /// Per-row counterpart of SelectAllWindows and SelectAllLinux.
        /// </summary>
        ICommand ToggleOsSelected { get; set; }
    }
}
