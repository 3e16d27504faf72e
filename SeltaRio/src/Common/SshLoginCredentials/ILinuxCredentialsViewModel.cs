/*
 * View model contract shared by the Linux credential modals. It holds entered values as field
 * objects alongside display texts and button commands. Passwords are kept in SecureStringField
 * values, and the contract is IDisposable, so the owner disposes it once the values have been
 * read.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using System;
using System.Windows.Input;

namespace SeltaRio.Common.SshLoginCredentials
{
    /// <summary>
    /// Shared data between ISSHCredentialsModal, ISudoUserModal, ILoginCredentialsModal.
    /// </summary>
    public interface ILinuxCredentialsViewModel: IModalViewModel, IDisposable
    {
        #region Fields
        StringField UserName { get; set; }
        SecureStringField Password { get; set; }
        SecureStringField SudoPassword { get; set; }
        StringField SuUserName { get; set; }
        SecureStringField SuperUserPassword { get; set; }

        string UsernameText { get; set; }
        string SuperUserUsernameText { get; set; }
        string NextButtonText { get; set; }
        bool PasswordIsCached { get; set; }
        bool SuperUserEnabled { get; set; }
        bool SudoEnabled { get; set; }

        #endregion Fields

        #region Properties
        string TitleText { get; set; }
        string InstructionText { get; set; }
        string UsernameTextBoxText { get; set; }
        string SudoInstructionsParagraph { get; set; }
        string SuperPasswordTextBoxText { get; set; }
        string SudoPasswordToolTip { get; set; }
        string SuperUserUsernameToolTip { get; set; }

        string PasswordTextBoxText { get; set; }
        string SuperUsernameTextBoxText { get; set; }
        string SudoPasswordTextBoxText { get; set; }

        /// <summary>
        /// The No, Next and Quit buttons bind to these commands, so each modal supplies its own
        /// behaviour, while NextButtonText lets the Next label vary.
        /// </summary>
        ICommand NoButtonAction { get; set; }
        ICommand NextButtonAction { get; set; }
        ICommand QuitButtonAction { get; set; }
        #endregion Properties
    }
}
