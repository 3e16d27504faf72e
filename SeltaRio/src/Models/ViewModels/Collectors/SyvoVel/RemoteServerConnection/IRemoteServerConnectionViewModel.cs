using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using DotNetPLog;
using SeltaRio.Resources.Finals;
using System.ComponentModel;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection
{
    /// <summary>
    /// Modal used to add a remote server by address and protocol.
    /// </summary>
    public interface IRemoteServerConnectionViewModel : IModalViewModel, IDisposable, INotifyPropertyChanged
    {
        ICommand SelectProtocol { get; set; }
        ICommand ConnectToServer { get; set; }
        ICommand Cancel { get; set; }
        

        ObservableCollection<IProtocolViewModel> Protocols { get; set; }
        /// <summary>
        /// Decides which AddressTextBoxLabel is shown and which protocol the connection uses.
        /// </summary>
        IProtocolViewModel SelectedProtocol { get; set; }

        StringField Address { get; set; }

        int Progress { get; set; }
        string Status { get; set; }

        string ConnectingText { get; set; }
        /// <summary>
        /// True while a connection attempt runs; Progress and Status report on it.
        /// </summary>
        bool InProgress { get; set; }


        /// Text for Title
        string Title { get; set; }

        // Description for drop-down.
        string ProtocolSelectionLabel { get; set; }

        //Text for the Connect button
        string ConnectButtonText { get; set; }

        string CancelButtonText { get; set; }

        // Note text
        string NoteText { get; set; }

        /// <summary>
        /// Switches text and behavior when the modal is used by the SyvoVel wizard.
        /// </summary>
        bool SyvoVelMode { get; set; }



    }
}
