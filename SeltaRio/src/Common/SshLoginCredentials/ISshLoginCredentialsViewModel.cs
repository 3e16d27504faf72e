/*
 * View model contract for the SSH login modals. It carries the user name, password, su credentials
 * and elevation method together with display texts, button commands and SSL warning state. It
 * raises property change notifications for bindings and is disposable because the passwords are
 * SecureStrings.
 */
using SeltaRio.Controls.Modals;
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Input;

namespace SeltaRio.Common.SshLoginCredentials
{
    /// <summary>
    /// Shared data util credential modals.  Do not add condition specific properties, and do not forget to dispose of secure strings. like real modals...
    /// </summary>
    public interface ISshLoginCredentialsViewModel: IModalViewModel, IDisposable, INotifyPropertyChanged
    {
        #region Properties
        string Username { get; set; }
        SecureString Password { get; set; }
        string SuUsername { get; set; }
        SecureString SuPassword { get; set; }
        string ElevationMethod { get; set; }

        string TitleText { get; set; }
        string ServerName { get; set; }
        string InstructionText1 { get; set; }
        string InstructionText2 { get; set; }
        string RadioButtonsLabel { get; set; }
        string SuElevationInstructionText { get; set; }
        string NextButtonText { get; set; }
        ICommand NoButtonAction { get; set; }
        ICommand NextButtonAction { get; set; }
        ICommand QuitButtonAction { get; set; }
        ICommand BackButtonAction { get; set; }
        /// <summary>
        /// The command bound to the elevation choice; ShowElevationMethodControls decides whether
        /// that choice is displayed.
        /// </summary>
        ICommand SetElevatedPrivilegeMethod { get; set; }
        bool ShowElevationMethodControls { get; set; }
        bool ShowSslWarning { get; set; }
        string SslWarningText { get; set; }

        #endregion Properties
    }
}
