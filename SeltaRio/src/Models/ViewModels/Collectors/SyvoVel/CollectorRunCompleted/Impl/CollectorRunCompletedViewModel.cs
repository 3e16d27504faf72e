/*
 * Shows the summary page after a collector run. It copies the run name, start time, duration,
 * projected end and elapsed time from the shared configuration into labelled fields, and picks a
 * completion message from the upload option and the upload error flag. The constructor stores both
 * dependencies before Initialize runs, because the labels and the message read them straight away.
 * After setup it listens to the configuration's PropertyChanged and refreshes the fields on every
 * change, and it rebuilds the message each time its view becomes visible. Its two buttons only
 * raise NextClicked or CancelClicked for whoever hosts the page.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Next.Interfaces;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRunCompleted.Impl;

public class CollectorRunCompletedViewModel : ICollectorRunCompletedViewModel
{

    private readonly ISyvoVelConfigModel _syvoVelConfigModel;
    private readonly IMetaConfiguration _metaConfiguration;

    public CollectorRunCompletedViewModel(ISyvoVelConfigModel syvoVelConfigModel,
        IMetaConfiguration metaConfiguration)
    {
        _syvoVelConfigModel = syvoVelConfigModel;

        _metaConfiguration = metaConfiguration;
        // Initialize reads both fields, so it must stay after the assignments above.
        Initialize();
    }

    #region Properties

    public StringField CollectorRunName { get; set; }

    public Field<DateTime> StartTime { get; set; }

    public Field<DateTime> ProjectedEndTime { get; set; }

    public Field<TimeSpan> Duration { get; set; }

    public Field<TimeSpan> TimeElapsed { get; set; }

    private string _message;
    /// <summary>
    /// Message is the one property here that raises PropertyChanged, since it is rebuilt after
    /// construction whenever the view is shown.
    /// </summary>
    public string Message
    {
        get => _message;
        set
        {
            _message = value;
            NotifyPropertyChanged();
        }
    }
    public string CompletedMessage { get; set; }

    public string GoToMainMenuButtonText { get; set; }

    public string QuitButtonText { get; set; }

    public ICommand GoToMainMenuButtonAction { get; set; }

    public ICommand QuitButtonAction { get; set; }

    public Field<bool> IsGuestVMPerfEnabled { get; set; }

    public Field<bool> IsToggleVMOn { get; set; }

    public Field<Int64> VMsScanned { get; set; }

    #endregion

    #region Default INotifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region IViewModel implementation

    public event EventHandler BackClicked;
    public event EventHandler NextClicked;
    public event EventHandler CancelClicked;

    /// <summary>
    /// Rebuilds the message only when the view becomes visible, so an upload result set in the
    /// configuration after construction is shown; hiding the view changes nothing.
    /// </summary>
    public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
    {
        if (relatedView.Control.IsVisible)
        {
            SetCompletionMessage();
        }

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // Removes the handler added in Initialize; without this the configuration keeps a
        // reference to this instance and keeps updating its fields.
        _syvoVelConfigModel.Configuration.PropertyChanged -= OnConfigurationPropertyChanged;
        BackClicked = null;
        CancelClicked = null;
        NextClicked = null;
        PropertyChanged = null;
    }

    #endregion

    private void Initialize()
    {
        // Labels must come first: they create the Field objects that UpdateCollectionInformation
        // reads and writes.
        InitializeLabels();

        UpdateCollectionInformation();

        _syvoVelConfigModel.Configuration.PropertyChanged += OnConfigurationPropertyChanged;

        IsGuestVMPerfEnabled = new Field<bool>() { Value = EvaluateIsGuestVmPerfEnabled() };
        IsToggleVMOn = new Field<bool>(){Value = true};
        VMsScanned = new Field<Int64>() { Label = string.Format(Strings.GetString(Strings.StringIndex.VMS_SCANNED_LABEL), 0), Value = 0 };
        GoToMainMenuButtonAction = new RelayCommand(execute =>
        {
            NextClicked?.Invoke(this, EventArgs.Empty);
        });

        QuitButtonAction = new RelayCommand(execute =>
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        });
    }

    private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Ignores which property changed and recomputes every field; the per-field comparisons in
        // UpdateCollectionInformation skip values that did not change.
        UpdateCollectionInformation();
    }

    private void UpdateCollectionInformation()
    {
        var config = _syvoVelConfigModel.Configuration.Value;
        var timeStart = config.StartTime;
        var timeEnd = config.EndTime;
        var duration = config.CollectionSelectedDuration;

        // Because && binds tighter than ||, the name is reassigned when a project name exists and
        // differs, or when the current name differs from SiokitFileName; the new value is
        // ProjectName, or SiokitFileName when ProjectName is null.
        if (config.ProjectName != null && CollectorRunName.Value != config.ProjectName || CollectorRunName.Value != config.SiokitFileName)
        {
            CollectorRunName.Value = config.ProjectName ??
                                     config.SiokitFileName;
        }

        var hasChangedTimeStart = StartTime.Value != timeStart;
        if (hasChangedTimeStart)
        {
            StartTime.Value = timeStart;
        }

        var hasChangedDuration = Duration.Value != duration;
        if (hasChangedDuration)
        {
            Duration.Value = duration;
        }

        // The projected end is recomputed when either input changed; for a 10:00 start and a 2
        // hour duration it becomes 12:00.
        if (hasChangedTimeStart | hasChangedDuration)
        {
            ProjectedEndTime.Value = timeStart + duration;
        }

        // Elapsed time is the configured end minus the start, not the projected end: ending at
        // 11:30 after a 10:00 start gives 1:30.
        var timeElapsed = timeEnd - timeStart;
        if (TimeElapsed.Value != timeElapsed)
        {
            TimeElapsed.Value = timeElapsed;
        }
    }

    private void InitializeLabels()
    {
        CompletedMessage = string.Format(Strings.GetString(Strings.StringIndex.COLLCTION_RUN_HAS_BEEN_COMPLETED));
        QuitButtonText = Strings.GetString(Strings.StringIndex.BTN_QUIT);
        GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.TEXT_GO_TO_MAIN_MENU);
        StartTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.FIELD_PROJECTED_COLLECTION_START_TIME) };
        ProjectedEndTime = new Field<DateTime>() { Label = Strings.GetString(Strings.StringIndex.FIELD_PROJECTED_END_TIME) };
        CollectorRunName = new StringField() { Label = Strings.GetString(Strings.StringIndex.FIELD_COLLECTOR_RUN_NAME) };
        Duration = new Field<TimeSpan> { Label = Strings.GetString(Strings.StringIndex.FIELD_DURATION) };
        TimeElapsed = new Field<TimeSpan> { Label = string.Format(Strings.GetString(Strings.StringIndex.TIME_ELAPSED_LABEL)) };
        SetCompletionMessage();
    }

    private void SetCompletionMessage()
    {
        var config = _syvoVelConfigModel.Configuration.Value;
        // Only the UploadNow option reports upload success or failure, chosen by
        // LiveUploadConnectionInError; every other option gets the saved-file message. All three
        // messages are formatted with the application URL.
        if (config.UploadOption == CollectorRunOutputOptions.UploadNow)
        {
            Message = config.LiveUploadConnectionInError
                ? string.Format(Strings.GetString(Strings.StringIndex.FILE_COULD_BE_UPLOADED_WITH_ERROR),
                    _metaConfiguration.AppUrl)
                : string.Format(Strings.GetString(Strings.StringIndex.FILE_WAS_SUCCESFULLY_UPLOADED),
                    _metaConfiguration.AppUrl);
        }
        else
        {
            Message = string.Format(Strings.GetString(Strings.StringIndex.SAVED_SIOKIT_SUCCESFUL),
                _metaConfiguration.AppUrl);
        }
    }

    private bool EvaluateIsGuestVmPerfEnabled()
    {
        return _syvoVelConfigModel.Configuration.Value.UploadOption != CollectorRunOutputOptions.InventoryMode && false;
    }

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
