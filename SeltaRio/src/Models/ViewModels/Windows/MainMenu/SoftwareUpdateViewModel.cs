/*
 * Holds the texts, status and commands behind a software update panel, including the customer
 * experience program setting. The status message, its icon, the download link and the running flag
 * raise PropertyChanged on every assignment, so the panel can update while it is shown. Every
 * other property is plain: titles, texts, flags, commands and the two wrapper objects are assigned
 * from outside, and changes to them are not announced by this class. The class has no behaviour of
 * its own beyond notification.
 */
using SeltaRio.Manager;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Windows.MainMenu
{
    public class SoftwareUpdateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false, so a bound view begins in the not-checking state.
        /// </summary>
        private bool _checkUpdateRunning = false;
        private string _statusMessage;
        private string _statusMessageIcon;
        private string _newVersionDownload;
        public string Title { get; set; }
        public string Intro { get; set; }
        public string CheckUpdateTitle { get;  set; }
        public string CheckUpdate { get; set; }
        /// <summary>
        /// ProgressCheck and CurrentStatus raise no notification, so a value assigned after binding
        /// is not pushed to the view by this class.
        /// </summary>
        public SoftwareUpdateManagerResponse.CheckStatus ProgressCheck { get; set; }
        public string StatusInfoMessage
        {
            get
            {
                return this._statusMessage;
            }
            set
            {
                this._statusMessage = value;
                NotifyPropertyChanged(nameof(StatusInfoMessage));
            }
        }
        public string StatusInfoMessageIcon 
        {
            get
            {
                return this._statusMessageIcon;
            }
            set
            {
                this._statusMessageIcon = value;
                NotifyPropertyChanged(nameof(StatusInfoMessageIcon));
            }
        }
        public string NewVersionDownloadURL
        {
            get
            {
                return _newVersionDownload;
            }
            set
            {
                this._newVersionDownload = value;
                NotifyPropertyChanged(nameof(NewVersionDownloadURL));
            }
        }
        public string DownloadNow { get; set; }
        public bool CurrentStatus { get; set; }
        public bool CheckUpdateRunning
        {
            get
            {
                return this._checkUpdateRunning;
            }
            set
            {
                this._checkUpdateRunning = value;
                NotifyPropertyChanged(nameof(CheckUpdateRunning));
            }
        }

        /// <summary>
        /// These setters raise no PropertyChanged, so replacing either wrapper instance after
        /// binding is not announced here.
        /// </summary>
        public NotifyObject<bool> ShowCustomerExperienceImprovementProgram { get; set; }
        public NotifyObject<bool> CustomerExperienceImprovementProgram { get; set; }
        /// <summary>
        /// No constructor assigns the commands, so each one is null until a creator sets it.
        /// </summary>
        public ICommand SoftwareUpdateToggle { get; set; }
        public ICommand CheckNewerVersion { get; set; }
        public ICommand CustomerExperienceImprovementProgramCommand { get; set; }
        public ICommand ShowCustomerExperienceImprovementProgramPopupCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
