/*
 * Backs the dialog for adding a remote server. The user picks one of the Protocols through
 * SelectProtocol, enters an Address and runs ConnectToServer, while Progress, Status and
 * InProgress report the attempt. Labels and button texts are localized strings.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    public interface IRemoteServerConnectionViewModel
        : IModalViewModel,
          IDisposable,
          INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the action to be taken when a communication protocol is selected.
        /// </summary>
        ICommand SelectProtocol { get; set; }

        /// <summary>
        /// Gets or sets the OK command.
        /// </summary>
        ICommand ConnectToServer { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or sets the communication protocol options.
        /// </summary>
        ObservableCollection<IProtocolViewModel> Protocols { get; set; }

        /// <summary>
        /// Get-only here; SelectProtocol and each protocol's IsSelected flag are the settable side.
        /// </summary>
        IProtocolViewModel SelectedProtocol { get; }

        /// <summary>
        /// Gets or sets the address of the optionally added server. This will either resolve to a hostname
        /// or an IP address for the servers we connecting with.
        /// </summary>
        StringField Address { get; set; }

        /// <summary>
        /// Progress, Status and InProgress are plain properties, so the view sees their updates
        /// only through PropertyChanged.
        /// </summary>
        int Progress { get; set; }
        string Status { get; set; }
        bool InProgress { get; set; }

        string Title { get; set; }
        string ProtocolSelectionLabel { get; set; }
        string ConnectButtonText { get; set; }
        string CancelButtonText { get; set; }
        string NoteText { get; set; }

        bool SyvoVelMode { get; set; }
    }
}
