/*
 * Collects the file name and folder for the offline package and stores them in the shared GenAI
 * configuration. The name defaults to the sanitized host name and the folder to the application
 * base directory. Each change to either raises PropertyChanged, which this instance also handles
 * itself to copy the values into the configuration right away. The browse command lets the user
 * pick a folder. Next checks the name and the folder's write access, shows an error dialog on
 * failure, and otherwise writes both values and raises NextClicked. After Dispose no further
 * change events are raised.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.Config;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility.Helper;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.GenAI.SaveSiokit.Impl
{
    public class SaveSiokitViewModel : ISaveSiokitViewModel
    {
        /// <summary>
        /// Shared wizard configuration; this step writes SiokitFileName and SiokitFilePath into it.
        /// </summary>
        private readonly IGenAIConfigModel _genAIConfigModel;
        private readonly IFolderBrowserDialog _folderBrowserDialog;
        private readonly IBitmapImageFactory _bitmapImageFactory;
        private readonly IAppRunner _appRunner;

        private ImageSource _icon;
        private ImageSource _statusIcon;
        private string _filename;
        private string _filepath;
        private string _nextButtonText;
        /// <summary>
        /// Backs IsFileNameValid, which is recomputed whenever FileName or FilePath is set.
        /// </summary>
        private bool _isFileNameValid;
        /// <summary>
        /// Set by Dispose; NotifyPropertyChanged checks it so no change events go out once the
        /// instance is disposed.
        /// </summary>
        private bool _isDisposed;

        public SaveSiokitViewModel(IGenAIConfigModel genAIConfigModel, IFolderBrowserDialog folderBrowserDialog, IBitmapImageFactory bitmapImageFactory, IAppRunner appRunner)
        {
            _genAIConfigModel = genAIConfigModel;
            _folderBrowserDialog = folderBrowserDialog;
            _bitmapImageFactory = bitmapImageFactory;
            _appRunner = appRunner;

            Initialize();
        }

        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                NotifyPropertyChanged();
            }
        }

        public ImageSource StatusIcon
        {
            get
            {
                return _statusIcon;
            }
            set
            {
                _statusIcon = value;
                NotifyPropertyChanged();
            }
        }

        public string NextButtonText
        {
            get
            {
                return _nextButtonText;
            }
            set
            {
                _nextButtonText = value;
                NotifyPropertyChanged();
            }
        }

        public string CancelButtonText { get; set; }

        /// <summary>
        /// Computed from DescriptionText with no change event of its own; DescriptionText is set
        /// once in InitializeLabels, so this is true whenever that label is non-empty.
        /// </summary>
        public bool HasDescription
        {
            get
            {
                return !string.IsNullOrEmpty(this.DescriptionText);
            }
        }

        public string HeaderText { get; set; }
        public string DescriptionText { get; set; }
        public string BackupNameText { get; set; }
        public string SaveBackupText { get; set; }
        public string BrowseButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string FilenamePlaceholder { get; set; }
        public string FileLocationPlaceholder { get; set; }

        public ICommand BrowseButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }

        public string FileName
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
                // Null or whitespace-only names fail the first test and never reach the helper, so
                // "   " gives false; for any non-blank name SiokitHelper.IsValidFilename decides.
                IsFileNameValid = !string.IsNullOrWhiteSpace(value) && SiokitHelper.IsValidFilename(value);
                NotifyPropertyChanged();
            }
        }

        public string FilePath
        {
            get
            {
                return _filepath;
            }
            set
            {
                _filepath = value;
                // Recomputes validity from the current file name only; the chosen folder itself is
                // checked later, in OnNextButtonClicked, through its write access.
                IsFileNameValid = !string.IsNullOrWhiteSpace(_filename) && SiokitHelper.IsValidFilename(_filename);
                NotifyPropertyChanged();
            }
        }

        public bool IsFileNameValid
        {
            get
            {
                return _isFileNameValid;
            }
            set
            {
                _isFileNameValid = value;
                NotifyPropertyChanged();
            }
        }

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Set before the handlers are cleared, so any change that happens during teardown is
            // not broadcast.
            _isDisposed = true;

            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
        }

        private void Initialize()
        {
            InitializeLabels();

            // Both images come from pack URIs into the application's own resources, loaded through
            // the injected factory.
            Icon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png");
            StatusIcon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SuccessIconSmall.png");

            // The default name is the machine's host name passed through SanitizeFileName with "_"
            // as its second argument.
            FileName = SiokitHelper.SanitizeFileName(System.Net.Dns.GetHostName(), "_");
            FilePath = AppDomain.CurrentDomain.BaseDirectory;

            // Subscribed only after the defaults above are set, so those first assignments are not
            // copied into the configuration here; they reach it on a later change or when Next is
            // pressed.
            PropertyChanged += OnSelfPropertyChanged;

            BackButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    BackClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            CancelButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    CancelClicked?.Invoke(this, EventArgs.Empty);
                }
            );

            NextButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    OnNextButtonClicked();
                }
            );

            BrowseButtonAction = new RelayCommand(
                execute: (x) =>
                {
                    OnBrowseButtonClicked();
                }
            );
        }

        private void OnBrowseButtonClicked()
        {
            // Reset clears the dialog's earlier state before it is seeded with the current folder,
            // so it opens at FilePath each time.
            _folderBrowserDialog.Reset();

            _folderBrowserDialog.SelectedPath = FilePath;
            // Any result other than OK leaves FilePath unchanged.
            if (_folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                FilePath = _folderBrowserDialog.SelectedPath;
            }
        }

        private void OnNextButtonClicked()
        {
            // Write access is worked out before the name is tested and regardless of it; a bad
            // name and an unwritable folder both lead to the same invalid-filename message.
            var directoryAccess = !string.IsNullOrWhiteSpace(FilePath) && SiokitHelper.UserHasWriteAccess(new DirectoryInfo(FilePath));
            if (!SiokitHelper.IsValidFilename(FileName) || !directoryAccess)
            {
                ShowInvalidFolderErrorDialog();
                return;
            }

            // GenAIConfig is a class, so this edits the shared instance; assigning it back passes
            // the update through the NotifyObject's Value setter.
            var config = _genAIConfigModel.Configuration.Value;
            config.SiokitFileName = FileName;
            config.SiokitFilePath = FilePath;
            _genAIConfigModel.Configuration.Value = config;

            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        private void ShowInvalidFolderErrorDialog()
        {
            _appRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.ERROR), Strings.GetString(Strings.StringIndex.INVALID_FILENAME_MESSAGE), false, false);
        }

        /// <summary>
        /// Runs for every property change of this instance, not just these two; for others the
        /// switch matches nothing and the unchanged configuration is still assigned back.
        /// </summary>
        private void OnSelfPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = _genAIConfigModel.Configuration.Value;

            switch (e.PropertyName)
            {
                case nameof(this.FileName):
                    config.SiokitFileName = FileName;
                    break;
                case nameof(this.FilePath):
                    config.SiokitFilePath = FilePath;
                    break;
            }

            _genAIConfigModel.Configuration.Value = config;
        }

        private void InitializeLabels()
        {
            Strings.Initialize();

            BackupNameText = Strings.GetString(Strings.StringIndex.FILENAME_LABEL);
            BackButtonText = Strings.GetString(Strings.StringIndex.BACKBUTTON);
            SaveBackupText = Strings.GetString(Strings.StringIndex.SAVE_LABEL);
            BrowseButtonText = Strings.GetString(Strings.StringIndex.BROWSE_BUTTON);
            HeaderText = Strings.GetString(Strings.StringIndex.FILE_SAVED);
            FileLocationPlaceholder = Strings.GetString(Strings.StringIndex.FILE_LOCATION_PLACEHOLDER);
            FilenamePlaceholder = Strings.GetString(Strings.StringIndex.FILENAME_PLACEHOLDER);
            DescriptionText = Strings.GetString(Strings.StringIndex.SIOKIT_NEW_SESSION);
            NextButtonText = Strings.GetString(Strings.StringIndex.FINISHBUTTON);
            CancelButtonText = Strings.GetString(Strings.StringIndex.CANCELBUTTON);
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Guards against change events after Dispose, even though Dispose also clears
            // PropertyChanged.
            if (_isDisposed)
            {
                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
