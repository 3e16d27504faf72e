/*
 * View model for the add-GPU-server modal. The user picks from Protocols, enters Address and runs
 * ConnectToServer, while Progress, Status and InProgress report the attempt. The outcome is held
 * in CommunicationProtocol, SslVerificationState, AddedGpuServer and AddedLocalDisks, which match
 * the results on IAddGpuServerModal. Labels are settable strings for the view.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.GenAI.ServerDiscovery;
using SeltaRio.Models.Classes;
using SeltaRio.SyvoVel.RemoteServerConnection;
using SeltaRio.Utility.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.GenAI.AddGpuServer
{
    public interface IAddGpuServerViewModel : IModalViewModel, INotifyPropertyChanged
    {
        #region Commands

        /// <summary>
        /// Select a protocol (VM)
        /// </summary>
        public ICommand SelectProtocol { get; set; }

        /// <summary>
        /// Try to connect to the server (VM)
        /// </summary>
        
        public ICommand ConnectToServer { get; set; }

        /// <summary>
        /// Close the modal without connecting to a server (VM)
        /// </summary>
        public ICommand Cancel { get; set; }

        #endregion

        /// <summary>
        /// List of protocols to choose from (Model)
        /// </summary>
        public ObservableCollection<IProtocolViewModel> Protocols { get; set; }

        /// <summary>
        /// Currently selected protocol (Model)
        /// </summary>
        public IProtocolViewModel SelectedProtocol { get; }

        /// <summary>
        /// Server address entered (Model)
        /// </summary>
        public StringField Address { get; set; }

        /// <summary>
        /// Current connection progress (Model)
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Current connection status (Model)
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Whether connection is in progress (Model)
        /// </summary>
        public bool InProgress { get; set; }

        /// <summary>
        /// Window title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Settable display strings for the protocol picker label, the two buttons and a note.
        /// </summary>
        public string ProtocolSelectionLabel { get; set; }

        public string ConnectButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NoteText { get; set; }

        /// <summary>
        /// SelectedProtocol is an IProtocolViewModel with no setter; this property holds the
        /// TargetProtocol value itself and can be set.
        /// </summary>
        public TargetProtocol CommunicationProtocol { get; set; }

        /// <summary>
        /// SSL check result, of the same SslVerificationState type that
        /// IServerDiscoveryModel.VerifySslCertificateAsync returns.
        /// </summary>
        public SslVerificationState SslVerificationState { get; set; }

        /// <summary>
        /// Server and disks typed like the matching IAddGpuServerModal results, so they can be
        /// copied across without conversion.
        /// </summary>
        public GpuServerViewModel AddedGpuServer { get; set; }

        public LocalDiskViewModel[] AddedLocalDisks { get; set; }
    }
}
