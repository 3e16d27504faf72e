/*
 * Backs the wizard screen where the user picks the file name and folder for the saved SIOKIT
 * archive. The defaults are the host name and the program's own folder, and each time the screen
 * becomes visible the name may be replaced by the project name or the host name. A
 * self-subscription to PropertyChanged copies every edit to FileName or FilePath into the shared
 * configuration. Next checks the name and the folder's write access, stores both values again and
 * raises NextClicked. Back and Cancel only raise their events for the wizard to handle.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using System.Windows.Forms;

namespace SeltaRio.SyvoVel.SaveSiokit.Impl
{
    public class SaveSiokitViewModel : ISaveSiokitViewModel
    {
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                NotifyPropertyChanged();
            }
        }

        public ImageSource StatusIcon
        {
            get => _statusIcon;
            set
            {
                _statusIcon = value;
                NotifyPropertyChanged();
            }
        }

        public string NextButtonText
        {
            get => _nextButtonText;
            set
            {
                _nextButtonText = value;
                NotifyPropertyChanged();
            }
        }
            
        public string CancelButtonText { get; set; }
        /// <summary>
        /// Computed from DescriptionText and raises no change notification of its own; it stays
        /// correct because DescriptionText is set once, in InitializeLabels, during construction.
        /// </summary>
        public bool HasDescription => !string.IsNullOrEmpty(DescriptionText);

        public bool IsBeingBackedUp { get; set; }
        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string BackupNameText { get; set; }
        public string SaveBackupText { get; set; }
        public string BrowseButtonText { get; set; }
        public string SkipButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string FilenamePlaceholder { get; set; }
        public string FileLocationPlaceholder { get; set; }
        public ICommand BrowseButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand SkipButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }

        /// <summary>
        /// Raising PropertyChanged here also reaches OnSelfPropertyChanged, so each new name goes
        /// into the configuration as well as to the view.
        /// </summary>
        public string FileName
        {
            get => _filename;
            set
            {
                _filename = value;
                IsFileNameValid = SiokitHelper.IsValidFilename(value);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// As with FileName, OnSelfPropertyChanged copies each new path into the configuration
        /// after the notification.
        /// </summary>
        public string FilePath
        {
            get => _filepath;
            set
            {
                _filepath = value;
                IsFileNameValid = SiokitHelper.IsValidFilename(_filename);
                NotifyPropertyChanged();
            }
        }

        public bool IsFileNameValid
        {
            get => _isFileNameValid;
            set
            {
                _isFileNameValid = value;
                NotifyPropertyChanged();
            }
        }

        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IFolderBrowserDialog _folderBrowseDialog;
        private readonly IBitmapImageFactory _bitmapImageFactory;
        private readonly IAppRunner _appRunner;
        private ImageSource _icon;
        private ImageSource _statusIcon;
        private string _filename;
        private string _filepath;
        private string _nextButtonText;
        private bool _isFileNameValid;

        public SaveSiokitViewModel
        (
            ISyvoVelConfigModel syvoVelConfigModel,
            IFolderBrowserDialog folderBrowseDialog,
            IBitmapImageFactory bitmapImageFactory,
            IAppRunner appRunner
        )
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _folderBrowseDialog = folderBrowseDialog;
            _bitmapImageFactory = bitmapImageFactory;
            _appRunner = appRunner;
            Initialize();
        }

        /// <summary>
        /// Runs on every show and hide but acts only on show. With UploadNow and a non-blank
        /// project name, the sanitized project name wins. Otherwise the host name is used only when
        /// the configuration has no saved file name yet; in the remaining case FileName keeps its
        /// current value. For example, UploadNow with a project name of only spaces falls through
        /// to the host-name check. Because FileName notifies, each assignment here also updates
        /// SiokitFileName.
        /// </summary>
        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            if (relatedView.Control.Visibility == Visibility.Visible)
            {
                var syvoVelConfig = _syvoVelConfigModel.Configuration.Value;
                if (syvoVelConfig.UploadOption == CollectorRunOutputOptions.UploadNow &&
                    !string.IsNullOrWhiteSpace(syvoVelConfig.ProjectName))
                {
                    FileName = syvoVelConfig.ProjectName?.SanitizeFileName();
                }
                else if (string.IsNullOrWhiteSpace(syvoVelConfig.SiokitFileName))
                {
                    FileName = Dns.GetHostName().SanitizeFileName();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clearing PropertyChanged also drops the OnSelfPropertyChanged subscription added in
        /// Initialize, so after disposal, edits to FileName and FilePath no longer reach the
        /// configuration.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
        }

        /// <summary>
        /// The order matters: labels first, then the default values, then the self-subscription,
        /// then the commands.
        /// </summary>
        private void Initialize()
        {
            InitializeLabels();

            IsBeingBackedUp = false;
            Icon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png");
            StatusIcon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SuccessIconSmall.png");
            var machineName = Dns.GetHostName();
            FileName = machineName.SanitizeFileName();
            FilePath = AppDomain.CurrentDomain.BaseDirectory;

            // Subscribed only after the defaults above, so those construction-time values notify
            // but are not written into the configuration; from here on, every FileName or FilePath
            // change is mirrored there.
            PropertyChanged += OnSelfPropertyChanged;

            BackButtonAction = new RelayCommand(execute =>
            {
                BackClicked?.Invoke(this, EventArgs.Empty);
            });

            CancelButtonAction = new RelayCommand(execute =>
            {
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });

            NextButtonAction = new RelayCommand(execute =>
            {
                OnNextButtonClicked();
            });

            BrowseButtonAction = new RelayCommand(execute =>
            {
                OnBrowseButtonClicked();
            });
        }

        /// <summary>
        /// Reset clears state left from an earlier browse, and the current FilePath is passed in so
        /// the dialog opens on it. Only an OK result replaces FilePath, so cancelling leaves the
        /// folder unchanged.
        /// </summary>
        private void OnBrowseButtonClicked()
        {
            _folderBrowseDialog.Reset();
            _folderBrowseDialog.SelectedPath = FilePath;
            if (_folderBrowseDialog.ShowDialog() == DialogResult.OK)
            {
                FilePath = _folderBrowseDialog.SelectedPath;
            }
        }

        /// <summary>
        /// If the folder lacks write access or the name is not a valid file name, the same
        /// invalid-location error is shown and the method returns without touching the
        /// configuration or raising NextClicked. On success, both values are stored and NextClicked
        /// lets the wizard move on.
        /// </summary>
        private void OnNextButtonClicked()
        {
            var hasWriteAccess = !string.IsNullOrWhiteSpace(FilePath) && SiokitHelper.UserHasWriteAccess(new DirectoryInfo(FilePath));

            if (!SiokitHelper.IsValidFilename(FileName) || !hasWriteAccess)
            {
                ShowInvalidFolderErrorDialog();
                return;
            }

            // OnSelfPropertyChanged has usually stored these already; this write makes sure the
            // configuration holds exactly the values that passed validation, assigned back through
            // Value before the wizard advances.
            var config = _syvoVelConfigModel.Configuration.Value;
            config.SiokitFileName = FileName;
            config.SiokitFilePath = FilePath;
            _syvoVelConfigModel.Configuration.Value = config;

            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ShowInvalidFolderErrorDialog()
        {
            _appRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.FILE_LOCATION_INVALID_ERROR), Strings.GetString(Strings.StringIndex.FILE_LOCATION_INVALID_ERROR_DETAILS));
        }

        /// <summary>
        /// Keeps the configuration in step with the two editable properties and ignores other names
        /// such as Icon or IsFileNameValid. It writes into the object currently held by
        /// Configuration.Value instead of assigning Value.
        /// </summary>
        private void OnSelfPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(FileName):
                    _syvoVelConfigModel.Configuration.Value.SiokitFileName = FileName;
                    break;
                case nameof(FilePath):
                    _syvoVelConfigModel.Configuration.Value.SiokitFilePath = FilePath;
                    break;
            }
        }

        /// <summary>
        /// Strings.Initialize must run before the GetString calls. NextButtonText goes through its
        /// notifying setter; the other labels are plain properties set once here and never
        /// refreshed.
        /// </summary>
        private void InitializeLabels()
        {
            Strings.Initialize();
            BackupNameText = Strings.GetString(Strings.StringIndex.BACKUP_NAME);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACK_BUTTON);
            SaveBackupText = Strings.GetString(Strings.StringIndex.SAVE_BACKUP);
            BrowseButtonText = Strings.GetString(Strings.StringIndex.BROWSE_BUTTON);
            SkipButtonText = Strings.GetString(Strings.StringIndex.SKIP_BUTTON);
            HeaderText = Strings.GetString(Strings.StringIndex.SAVE_SIOKIT_HEADER);
            ParagraphOneText = Strings.GetString(Strings.StringIndex.SAVE_SIOKIT_PRIMARY_PARAGRAPH);
            ParagraphTwoText = Strings.GetString(Strings.StringIndex.SAVE_SIOKIT_SECONDARY_PARAGRAPH);
            FileLocationPlaceholder = Strings.GetString(Strings.StringIndex.FILE_LOCATION_PLACEHOLDER_PATH);
            FilenamePlaceholder = Strings.GetString(Strings.StringIndex.FILE_LOCATION_PLACEHOLDER_FILENAME);
            DescriptionText = Strings.GetString(Strings.StringIndex.SAVE_CONFIGURATIONS_DESCRIPTION);
            NextButtonText = Strings.GetString(Strings.StringIndex.SAVE_BUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL_BUTTON);
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, which OnSelfPropertyChanged
        /// compares against nameof(FileName) and nameof(FilePath).
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
