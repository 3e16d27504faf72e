/*
 * Backs the final wizard screen shown after a collection run. At construction it builds labelled
 * fields from localized strings, copies run name, start time and duration into them, derives
 * projected end and elapsed time, and repeats that copy whenever the shared configuration raises
 * PropertyChanged. Each time the view becomes visible it rebuilds the completion message from the
 * upload option and upload error state, and recounts guest VMs from the run model's vCenter
 * servers. The two buttons only raise NextClicked or CancelClicked, leaving navigation to
 * subscribers, and Dispose drops all event subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.SyvoVel.CollectorRun;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.CollectorRunCompleted.Impl
{
    public class CollectorRunCompletedViewModel : ICollectorRunCompletedViewModel
    {
        #region Private Fields

        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly ICollectorRunModel _collectorRunModel;
        private string _message;

        #endregion Private Fields

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler BackClicked;

        public event EventHandler NextClicked;

        public event EventHandler CancelClicked;

        #endregion Public Events

        #region Public Constructors

        public CollectorRunCompletedViewModel(
            ISyvoVelConfigModel syvoVelConfigModel,
            IMetaConfiguration metaConfiguration,
            ICollectorRunModel collectorRunModel)
        {
            _syvoVelConfigModel = syvoVelConfigModel;
            _metaConfiguration = metaConfiguration;
            _collectorRunModel = collectorRunModel;
            // Must run last, because Initialize reads all three injected models.
            Initialize();
        }

        #endregion Public Constructors

        #region Public Properties

        public StringField CollectorRunName { get; set; }
        public Field<DateTime> StartTime { get; set; }
        public Field<DateTime> ProjectedEndTime { get; set; }
        public Field<TimeSpan> Duration { get; set; }
        public Field<TimeSpan> TimeElapsed { get; set; }

        public string Message
        {
            // The setter raises PropertyChanged on every assignment, even when the text is
            // unchanged.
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

        public Field<bool> IsGuestVMPerfEnabled { get; set; }

        /// <summary>
        /// Set to true at construction and not changed anywhere else in this class.
        /// </summary>
        public Field<bool> IsToggleVMOn { get; set; }

        /// <summary>
        /// Label and Value are kept in step by SetGuestVmStatus, so the label always shows the same
        /// count as Value.
        /// </summary>
        public Field<long> VMsScanned { get; set; }

        #endregion Public Properties

        #region Public Methods

        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            // Only the transition to visible refreshes data; hiding the view does nothing, and the
            // work is synchronous, so the returned task is already complete.
            if (relatedView.Control.IsVisible)
            {
                SetCompletionMessage();
                SetGuestVmStatus();
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Clearing the events releases every subscriber so the screens holding them can be
            // collected.
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;

            PropertyChanged = null;

            _syvoVelConfigModel.Configuration.PropertyChanged -= OnConfigurationPropertyChanged;
        }

        #endregion Public Methods

        #region Commands

        public ICommand GoToMainMenuButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }

        #endregion Commands

        #region Private Methods

        private void Initialize()
        {
            // Labels must come first: InitializeLabels creates the fields that
            // UpdateCollectionInformation reads, and reversing the order would hit null fields.
            InitializeLabels();
            UpdateCollectionInformation();

            // Any configuration property change recopies all values, whichever property changed.
            _syvoVelConfigModel.Configuration.PropertyChanged += OnConfigurationPropertyChanged;

            IsGuestVMPerfEnabled = new Field<bool>
            {
                Value = EvaluateIsGuestVmPerfEnabled()
            };

            IsToggleVMOn = new Field<bool>
            {
                Value = true
            };

            VMsScanned = new Field<long>
            {
                Label = string.Format(Strings.GetString(Strings.StringIndex.VMs_SCANNED), 0),
                Value = 0
            };

            GoToMainMenuButtonAction = new RelayCommand(
                execute => NextClicked?.Invoke(this, EventArgs.Empty));

            QuitButtonAction = new RelayCommand(
                execute => CancelClicked?.Invoke(this, EventArgs.Empty));
        }

        private void UpdateCollectionInformation()
        {
            var configuration = _syvoVelConfigModel.Configuration.Value;
            var newStartTime = configuration.StartTime;
            var endTime = configuration.EndTime;
            var newDuration = configuration.CollectionSelectedDuration;

            // Each field is assigned only when its value differs, so unchanged values are not
            // written again.
            if (CollectorRunName.Value != configuration.CollectionRunName)
            {
                CollectorRunName.Value = configuration.CollectionRunName;
            }

            var startTimeChanged = StartTime.Value != newStartTime;
            if (startTimeChanged)
            {
                StartTime.Value = newStartTime;
            }

            var durationChanged = Duration.Value != newDuration;
            if (durationChanged)
            {
                Duration.Value = newDuration;
            }

            // Projected end is start plus duration, and is recomputed only when one of them
            // changed; for example a 09:00 start with a 24 hour duration gives 09:00 the next day.
            if (startTimeChanged || durationChanged)
            {
                ProjectedEndTime.Value = newStartTime + newDuration;
            }

            // Elapsed time is configured end minus start, recomputed on every call; a 09:00 start
            // and 15:30 end gives 6 hours 30 minutes, and an end before the start gives a negative
            // span.
            var newTimeElapsed = endTime - newStartTime;
            if (TimeElapsed.Value != newTimeElapsed)
            {
                TimeElapsed.Value = newTimeElapsed;
            }
        }

        private void InitializeLabels()
        {
            CompletedMessage = string.Format(
                Strings.GetString(Strings.StringIndex.COMPLETED_MESSAGE));

            QuitButtonText = Strings.GetString(Strings.StringIndex.QUIT_UPPERCASE);
            GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.GO_TO_MAIN_MENU_UPPERCASE);

            StartTime = new Field<DateTime>
            {
                Label = Strings.GetString(Strings.StringIndex.START_TIME),
            };

            ProjectedEndTime = new Field<DateTime>
            {
                Label = Strings.GetString(Strings.StringIndex.PROJECTED_END_TIME),
            };

            CollectorRunName = new StringField
            {
                Label = Strings.GetString(Strings.StringIndex.RUN_NAME),
            };

            Duration = new Field<TimeSpan>
            {
                Label = Strings.GetString(Strings.StringIndex.DURATION),
            };

            TimeElapsed = new Field<TimeSpan>
            {
                Label = string.Format(Strings.GetString(Strings.StringIndex.TIME_ELAPSED))
            };

            // Sets an initial message; it is rebuilt every time the view becomes visible so it
            // matches the configuration at that moment.
            SetCompletionMessage();
        }

        private void SetCompletionMessage()
        {
            var configuration = _syvoVelConfigModel.Configuration.Value;

            // Only UploadNow chooses between the upload error and upload success texts, by
            // LiveUploadConnectionInError; every other option gets the collect-only text, and all
            // three are formatted with AppUrl.
            if (configuration.UploadOption == CollectorRunOutputOptions.UploadNow)
            {
                Message = configuration.LiveUploadConnectionInError
                    ? string.Format(Strings.GetString(Strings.StringIndex.COMPLETED_MESSAGE_COLLECT_AND_UPLOAD_ERROR), _metaConfiguration.AppUrl)
                    : string.Format(Strings.GetString(Strings.StringIndex.COMPLETED_MESSAGE_COLLECT_AND_UPLOAD_SUCCESS), _metaConfiguration.AppUrl);
            }
            else
            {
                Message = string.Format(Strings.GetString(Strings.StringIndex.COMPLETED_MESSAGE_COLLECT), _metaConfiguration.AppUrl);
            }
        }

        private void SetGuestVmStatus()
        {
            // Counts guest VMs only on vCenters with at least one guest VM whose
            // "CaptureGuestVmPerformance" attribute parses as true; for example counts 40 and 10
            // with "True" plus 25 with "false" give 50, and a missing or unparseable value
            // excludes the server.
            var vmsScanned = _collectorRunModel.VCenters
                .Where(server =>
                    server.GuestVirtualMachinesCount > 0 && server.ServerAttributes != null &&
                    server.ServerAttributes.TryGetValue("CaptureGuestVmPerformance", out var str) &&
                    bool.TryParse(str, out var perfEnabled) && perfEnabled)
                .Sum(server => server.GuestVirtualMachinesCount);


            // Uses the same vCenter filter as the count above, but also requires a non-inventory
            // upload option, so in inventory mode the flag is false even when VMsScanned is above
            // 0.
            IsGuestVMPerfEnabled.Value = EvaluateIsGuestVmPerfEnabled();
            VMsScanned.Value = vmsScanned;
            VMsScanned.Label = string.Format(Strings.GetString(Strings.StringIndex.VMs_SCANNED), vmsScanned);
        }

        private bool EvaluateIsGuestVmPerfEnabled()
        {
            // True only when the run is not in InventoryMode and at least one vCenter passes the
            // guest VM performance filter; with no vCenters Any returns false.
            var isGuestVmPerfEnabled =
                _syvoVelConfigModel.Configuration.Value.UploadOption !=
                CollectorRunOutputOptions.InventoryMode &&
                _collectorRunModel.VCenters.Any(server =>
                    server.GuestVirtualMachinesCount > 0 && server.ServerAttributes != null &&
                    server.ServerAttributes.TryGetValue("CaptureGuestVmPerformance", out var str) &&
                    bool.TryParse(str, out var perfEnabled) && perfEnabled);
            return isGuestVmPerfEnabled;
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            UpdateCollectionInformation();
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName fills in the calling property, so the Message setter raises
            // "Message".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Methods
    }
}
