/*
 * Holds the state of the add-credential dialog and turns its buttons into events. The view writes
 * Username, Password, the su account, the protocol and the elevation method into the properties.
 * The commands then either change those choices or raise YesClicked or CancelClicked for whoever
 * owns the dialog. Initialize runs from the constructor and sets the defaults the dialog opens
 * with: WMI and sudo.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Forms;
using System.Windows.Input;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility;

namespace SeltaRio.Controls.Modals.RapidDiscovery.AddCredential.Impl
{
    public sealed class AddCredentialViewModel : IAddCredentialViewModel
    {
        #region Events

        /// <summary>
        /// YesClicked is raised by SaveCredentials and CancelClicked by Cancel.
        /// </summary>
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;

        #endregion

        #region Properties and Fields

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand Cancel { get; set; }
        public ICommand SaveCredentials { get; set; }
        public ICommand SetCommunicationProtocol { get; set; }
        public ICommand SetElevatedPrivilegeMethod { get; set; }

        public string Username { get; set; }
        public SecureString Password { get; set; }

        public string SuUsername { get; set; }
        public SecureString SuPassword { get; set; }
        
        public string CommunicationMethod { get; set; }
		public NotifyObject<string> SshElevationMethod { get; set; }

		#endregion

		public AddCredentialViewModel()
		{
			Initialize();
		}

		#region Public and Internal Methods

        /// <summary>
        /// Sets every event and PropertyChanged to null, so the view model keeps no references to
        /// its subscribers after the dialog is finished.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
			CancelClicked = null;

            PropertyChanged = null;
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
			// This is created before the commands because SetCommunicationProtocol and
			// SetElevatedPrivilegeMethod write to its Value.
			SshElevationMethod = new NotifyObject<string>();

			Cancel = new RelayCommand(execute => { CancelClicked?.Invoke(this, EventArgs.Empty); });
			// The condition returns true only when Username is non-empty and Password has at least
			// one character. For example, user "admin" with an empty password gives false.
			SaveCredentials = new RelayCommand(canExecute => { return !string.IsNullOrEmpty(Username) && Password != null && Password.Length > 0; }, execute => { YesClicked?.Invoke(this, EventArgs.Empty); });
			// Choosing a protocol always resets the elevation method to "sudo", so a method picked
			// under an earlier protocol does not carry over.
			SetCommunicationProtocol = new RelayCommand<string>((commandParameter) => { CommunicationMethod = commandParameter.ToString(); SshElevationMethod.Value = "sudo"; });
			// WMI is the starting protocol. It is set directly and does not go through the
			// command, so the elevation value comes from the line below.
			CommunicationMethod = "WMI";
			SetElevatedPrivilegeMethod = new RelayCommand<string>((commandParameter) => { SshElevationMethod.Value = commandParameter.ToString(); });
			SshElevationMethod.Value = "sudo";
        }

        #endregion
    }
}
