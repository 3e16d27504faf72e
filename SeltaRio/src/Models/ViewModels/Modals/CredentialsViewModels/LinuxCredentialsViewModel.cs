/*
 * The Linux login prompt the native engine's SSH targets use (LinuxCredentialsService): user name
 * and password, then, when ShowSuperUserPrompt is set, an optional superuser (su) name and
 * password, or a sudo password.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Models.Classes;

namespace SeltaRio.Models.ViewModels.Modals.CredentialsViewModels
{
    public class LinuxCredentialsViewModel : INotifyPropertyChanged
    {
        private bool _showSuperUserPrompt;
        private string _usernameText;
        private string _superUserUsernameText;

        public event PropertyChangedEventHandler PropertyChanged;

        public string TitleText { get; set; }
        public string InstructionText { get; set; }
        public string UsernameTextBoxLabel { get; set; }
        public string SudoInstructionsParagraph { get; set; }
        public string SuperUsernameTextBoxLabel { get; set; }
        public string SudoPasswordToolTip { get; set; }
        public string SuperUserUsernameToolTip { get; set; }
        public string NextButtonText { get; set; }
        public string ServerName { get; set; }
        public bool SudoEnabled { get; set; }
        public bool SuperUserEnabled { get; set; }
        public bool PasswordIsCached { get; set; }
        public bool IsCancelled { get; set; }
        public SecureStringField UsernamePassword { get; set; }
        public SecureStringField SudoPassword { get; set; }
        public SecureStringField SuperUserPassword { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }

        public bool ShowSuperUserPrompt
        {
            get => _showSuperUserPrompt;
            set { _showSuperUserPrompt = value; OnPropertyChanged(); }
        }

        public string UsernameText
        {
            get => _usernameText;
            set { _usernameText = value; OnPropertyChanged(); }
        }

        public string SuperUserUsernameText
        {
            get => _superUserUsernameText;
            set { _superUserUsernameText = value; OnPropertyChanged(); }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
