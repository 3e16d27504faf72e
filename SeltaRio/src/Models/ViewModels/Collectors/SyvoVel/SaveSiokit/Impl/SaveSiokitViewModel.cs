/*
 * Lets the user pick a file name and folder for the .siokit output, then hands them to the shared
 * configuration before the wizard moves on. The name starts as the sanitized host name and the
 * folder as the application's base directory. Later, each configuration change replaces the name
 * with the sanitized project name when one is set. The FileName and FilePath setters revalidate
 * the name and notify, and the view model listens to its own notifications to copy each value into
 * the configuration. The save button checks the folder and name, writes both into the
 * configuration, and asks before overwriting an existing file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.SaveSiokit.Impl;

public class SaveSiokitViewModel : ISaveSiokitViewModel
{
    /// <summary>
    /// Added only to the name stored in the configuration; FileName itself holds the name without
    /// it.
    /// </summary>
    private const string SiokitExtension = ".siokit";

    // Models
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
    /// <summary>
    /// Held so Dispose can remove the same delegate instance; a fresh lambda would not unsubscribe.
    /// </summary>
    private PropertyChangedEventHandler _configurationChangedHandler;

    public SaveSiokitViewModel(ISyvoVelConfigModel syvoVelConfigModel, IFolderBrowserDialog folderBrowseDialog,
        IBitmapImageFactory bitmapImageFactory, IAppRunner appRunner)
    {
        _syvoVelConfigModel = syvoVelConfigModel;
        _folderBrowseDialog = folderBrowseDialog;
        _bitmapImageFactory = bitmapImageFactory;
        _appRunner = appRunner;
        Initialize();
    }

    #region IViewModel implementation

    public event EventHandler BackClicked;
    public event EventHandler NextClicked;
    public event EventHandler CancelClicked;

    #endregion

    #region Default INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Properties

    public ImageSource Icon
    {
        set
        {
            _icon = value;
            NotifyPropertyChanged();
        }
        get => _icon;
    }

    public ImageSource StatusIcon
    {
        set
        {
            _statusIcon = value;
            NotifyPropertyChanged();
        }
        get => _statusIcon;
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
    /// Computed from DescriptionText, which is set once in InitializeLabels, so no change
    /// notification is raised for it.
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

    #endregion

    #region Commands

    public ICommand BrowseButtonAction { get; set; }
    public ICommand BackButtonAction { get; set; }
    public ICommand NextButtonAction { get; set; }
    public ICommand SkipButtonAction { get; set; }
    public ICommand CancelButtonAction { get; set; }

    #endregion

    #region File Properties

    public string FileName
    {
        get => _filename;
        set
        {
            _filename = value;
            // Every edit revalidates the name, so IsFileNameValid, which notifies by itself,
            // follows the user's typing.
            IsFileNameValid = SiokitHelper.IsValidFilename(value);
            NotifyPropertyChanged();
        }
    }

    public string FilePath
    {
        get => _filepath;
        set
        {
            _filepath = value;
            // Changing the folder revalidates only the stored name; the folder itself is checked
            // for write access when the save button is pressed.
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
    #endregion

    public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
    {
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        BackClicked = null;
        CancelClicked = null;
        NextClicked = null;
        PropertyChanged = null;
        _syvoVelConfigModel.Configuration.PropertyChanged -= _configurationChangedHandler;
    }

    private void Initialize()
    {
        InitializeLabels();

        IsBeingBackedUp = false;

        // Pack URIs load images built into the SeltaRio assembly.
        Icon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png");
        StatusIcon = _bitmapImageFactory.Get("pack://application:,,,/SeltaRio;component/Resources/SuccessIconSmall.png");

        var hostName = Dns.GetHostName();

        FileName = SiokitHelper.SanitizeFileName(hostName, "_");

        FilePath = AppDomain.CurrentDomain.BaseDirectory;

        // Runs on any configuration change. A null project name leaves the current name alone, and
        // an equal name skips the setter, so no validation, notification or configuration write
        // follows.
        _configurationChangedHandler = (sender, args) =>
        {
            var projectName = _syvoVelConfigModel.Configuration.Value.ProjectName;
            var newFileName = projectName == null ? null : SiokitHelper.SanitizeFileName(projectName, "_");
            if (newFileName != null && FileName != newFileName)
            {
                FileName = newFileName;
            }
        };
        _syvoVelConfigModel.Configuration.PropertyChanged += _configurationChangedHandler;

        // Subscribed only after the defaults above are assigned, so the initial host name and base
        // directory are not copied into the configuration here; OnNextButtonClicked writes them
        // when the user saves.
        PropertyChanged += OnSelfPropertyChanged;

        BackButtonAction = new RelayCommand(execute =>
        {
            BackClicked?.Invoke(this, EventArgs.Empty);
        });

        CancelButtonAction = new RelayCommand(execute =>
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        });

        NextButtonAction = new RelayCommand(execute => { OnNextButtonClicked(); });

        BrowseButtonAction = new RelayCommand(execute =>
        {
            OnBrowseButtonClicked();
        });
    }

    private void OnBrowseButtonClicked()
    {
        // Reset clears the dialog before it is opened on the current folder; cancelling leaves
        // FilePath unchanged.
        _folderBrowseDialog.Reset();
        _folderBrowseDialog.SelectedPath = FilePath;
        if (_folderBrowseDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            FilePath = _folderBrowseDialog.SelectedPath;
        }
    }

    private void OnNextButtonClicked()
    {
        // The whitespace check comes first because building a DirectoryInfo from an empty path
        // throws.
        var isWritable = !string.IsNullOrWhiteSpace(_filepath) && SiokitHelper.UserHasWriteAccess(new DirectoryInfo(_filepath));
        var isValidFile = SiokitHelper.IsValidFilename(FileName);

        // A bad name and an unwritable folder show the same error dialog and keep the user on this
        // page.
        if (!isValidFile || !isWritable)
        {
            ShowInvalidFolderErrorDialog();
            return;
        }

        // The configuration is read, changed and assigned back through Value, storing the name
        // with the .siokit extension.
        var config = _syvoVelConfigModel.Configuration.Value;
        config.SiokitFileName = FileName + SiokitExtension;
        config.SiokitFilePath = FilePath;
        _syvoVelConfigModel.Configuration.Value = config;

        var fileInfo = new FileInfo(Path.Combine(FilePath, FileName));
        var overwrite = false;

        // If the file exists, NextClicked is raised only when the warning returns true. If it does
        // not exist, the else branch raises it and overwrite stays false, so it is never raised
        // twice.
        if (fileInfo.Exists)
        {
            overwrite = _appRunner.DisplayWarningMessage(
                Strings.GetString(Strings.StringIndex.WARN_FILE_ALREADY_EXISTS),
                Strings.GetString(Strings.StringIndex.WARN_OVERWRITE_EXISTING_FILE));
        }
        else
        {
            NextClicked?.Invoke(this, EventArgs.Empty);
        }

        if (overwrite)
        {
            NextClicked?.Invoke(this, EventArgs.Empty);
        }
    }

    private void ShowInvalidFolderErrorDialog()
    {
        _appRunner.DisplayErrorMessage(
            Strings.GetString(Strings.StringIndex.INVALID_FOLDER), Strings.GetString(Strings.StringIndex.NO_WRITE_ACCESS));
    }

    /// <summary>
    /// The case labels must match the property names that CallerMemberName passes in
    /// NotifyPropertyChanged; renaming FileName or FilePath without updating them stops the copy
    /// into the configuration.
    /// </summary>
    private void OnSelfPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "FileName":
                // Writes into the existing configuration object, unlike OnNextButtonClicked, which
                // assigns it back through Value.
                _syvoVelConfigModel.Configuration.Value.SiokitFileName = FileName + SiokitExtension;
                break;
            case "FilePath":
                _syvoVelConfigModel.Configuration.Value.SiokitFilePath = FilePath;
                break;
        }
    }

    private void InitializeLabels()
    {
        // Strings.Initialize runs before any string lookup in this class.
        Strings.Initialize();
        BackupNameText = Strings.GetString(Strings.StringIndex.TEXT_BACKUP_NAME);
        BackButtonText = Strings.GetString(Strings.StringIndex.BTN_BACK);
        SaveBackupText = Strings.GetString(Strings.StringIndex.TEXT_SAVE_THIS_DATA_FOR_LATER);
        BrowseButtonText = Strings.GetString(Strings.StringIndex.BTN_BROWSE);
        SkipButtonText = Strings.GetString(Strings.StringIndex.BTN_SKIP);
        HeaderText = Strings.GetString(Strings.StringIndex.EXITING_INFORMATION_TITLE);
        ParagraphOneText = Strings.GetString(Strings.StringIndex.EXITING_INFORMATION_TEXT);
        ParagraphTwoText = Strings.GetString(Strings.StringIndex.COLLECTOR_SAVE_PROJECT_INFORMATION_SUBTEXT);
        FileLocationPlaceholder = Strings.GetString(Strings.StringIndex.TEXT_FILE_LOCATION);
        FilenamePlaceholder = Strings.GetString(Strings.StringIndex.TEXT_FILENAME);
        DescriptionText = Strings.GetString(Strings.StringIndex.COLLECTOR_NO_DATA_HAS_BEEN_COLLECTED);
        // This page's forward button is the save action, hence the save label.
        NextButtonText = Strings.GetString(Strings.StringIndex.BTN_SAVE);
        CancelButtonText = Strings.GetString(Strings.StringIndex.BTN_CANCEL);
    }

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
