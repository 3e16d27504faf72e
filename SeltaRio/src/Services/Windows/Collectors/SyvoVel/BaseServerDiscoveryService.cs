/*
 * Holds the server-discovery step logic shared by the collector variants, which supply only the
 * disk merging through AddDisks. Disk lists reach the step view model from a wizard panel, or go
 * to a config-wide store, and either way they pass through AddDisks. UpdateGuestVMsPerformance
 * estimates guest VM collection time and then rebuilds the duration drop-down, so options that are
 * too short are marked disabled. StartCapture either saves an inventory file to a path chosen in a
 * save dialog or starts a timed collection. The ViewModel field and the computed estimate are
 * state shared across these calls.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Helper;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel
{
    public abstract class BaseServerDiscoveryService : BaseModalService, IBaseServerDiscoveryService
    {
        #region Properties

        /// <summary>
        /// Step view model used by the methods that are not handed one as a parameter; it must be
        /// assigned before they run.
        /// </summary>
        protected SelectServersStepViewModel ViewModel;
        /// <summary>
        /// Estimated guest VM collection time, written by UpdateGuestVMsPerformance and read by
        /// CheckIfEnabled when the duration options are built.
        /// </summary>
        protected TimeSpan GuestVmCalculation;
        /// <summary>
        /// Path chosen in the save dialog by GetSaveLocation, then passed to the target manager as
        /// the inventory output file.
        /// </summary>
        protected string ExcelFileName;

        /// <summary>
        /// Both toggles are read once, at construction, so a toggle that changes later does not
        /// affect an existing instance.
        /// </summary>
        protected bool IsFeatureOptionsStepReplacementEnabled;
        protected bool IsGuestVmPerfEnabled;

        #endregion

        #region Constructors

        protected BaseServerDiscoveryService()
        {
            IsFeatureOptionsStepReplacementEnabled =
                AppRunner.IsFeatureToggleEnabled("09-19_LO7614_SAVEDOPTIONS_COLLECTOR");
            IsGuestVmPerfEnabled = AppRunner.IsFeatureToggleEnabled("10-19_LO-9732_GUESTVMPERF_COLLECTOR");
        }

        #endregion

        #region Public Methods

        public void BeginConnectingToServers(ActiveDirectoryScanResults scanResults)
        {
            _targetManager.StartAutoConnectToActiveDirectorySystems(scanResults);
        }

        public void SetHasVCenter()
        {
            ViewModel.HasVCenter = true;
        }

        public virtual void UpdateDisks(WizardPanelControl stepPanel, Disk[] disks, Target target,
                                        TargetProtocol? protocol, ConnectionType connectionType)
        {
            // The panel's DataContext must already be a SelectServersStepViewModel; for any other
            // panel this method does nothing.
            if (stepPanel == null || stepPanel.DataContext == null || !(stepPanel.DataContext is SelectServersStepViewModel)) { return; }

            SelectServersStepViewModel selectServersViewModel = (SelectServersStepViewModel)stepPanel.DataContext;
            // Existing disks are keyed by their native handle so that AddDisks can merge incoming
            // disks into them; entries without a Disk are dropped here.
            Dictionary<IntPtr, DiskViewModel> uniqueDisks = new Dictionary<IntPtr, DiskViewModel>();
            if (selectServersViewModel != null && selectServersViewModel.Disks != null && selectServersViewModel.Disks.Count > 0)
            {
                var disksWithAnExclaimationPoint = selectServersViewModel.Disks.Where(x => x.Disk != null);
                if (disksWithAnExclaimationPoint != null &&  disksWithAnExclaimationPoint.Count() > 0)
                {
                    // ToDictionary throws on a repeated key, so each handle must occur only once
                    // in the current list.
                    uniqueDisks = disksWithAnExclaimationPoint.ToDictionary(x => x.Disk.Handle, x => x);
                }

            }

            // The merged result replaces the whole Disks collection instead of changing it in
            // place, so bindings see a new ObservableCollection.
            var updatedDisks = AddDisks(uniqueDisks, disks, protocol, connectionType);
            ((SelectServersStepViewModel)stepPanel.DataContext).Disks = new System.Collections.ObjectModel.ObservableCollection<DiskViewModel>(updatedDisks.Select(x => x.Value));
        }

        public void UpdateDisksFromConfig(Disk[] disks, TargetProtocol? protocol)
        {
            // An empty or null array leaves the config store as it is, and does not create it.
            if (disks == null || disks.Length < 1) { return; }

            if (AppRunner.DisksViaConfig == null)
            {
                AppRunner.DisksViaConfig = new Dictionary<IntPtr, DiskViewModel>();
            }
            // Disks from config have no live connection, so they are merged with
            // ConnectionType.UNKNOWN into the shared store on AppRunner.
            AppRunner.DisksViaConfig = AddDisks(AppRunner.DisksViaConfig, disks, protocol, ConnectionType.UNKNOWN);
        }

        public void UpdateGuestVMsPerformance()
        {
            if(ViewModel.GuestVMPerfDuration == null)
            {
                ViewModel.GuestVMPerfDuration = new NotifyObject<string>();
            }

            long vmCount = _targetManager.GetCountVMsUnderPerformanceCollection();
            ViewModel.GuestVMPerfEnabledCount = vmCount;
            var text = Strings.GetString(Strings.StringIndex.PERFORMANCE_GUESTVMS_TEXT);
            // based on 5 seconds per VM
            this.GuestVmCalculation = System.TimeSpan.FromSeconds(vmCount*5);

            // TotalHours is truncated to whole hours; minutes holds only the minutes part of the
            // time span, not its total minutes.
            int hourCount = (int)GuestVmCalculation.TotalHours;
            int minutes = GuestVmCalculation.Minutes;
            // Round up to the next hour when there are leftover minutes
            string timeString;
            // Example: 1 hour 23 minutes becomes "2 hours". For 100 VMs (500 s, 8 min 20 s) the
            // else branch gives "9 minutes". An exact 60 seconds stays at "1 minutes".
            if(hourCount > 0) {
                if (GuestVmCalculation.Minutes > 0) {
                    hourCount += 1;
                    
                }
                timeString = string.Format("{0} hours", hourCount); 
            } else {
                // Round up to the next minute when there are leftover seconds
                if (GuestVmCalculation.Seconds > 0) {
                    minutes += 1;
                }
                timeString = string.Format("{0} minutes", minutes);
            }
    
            // The localized text gets the VM count with thousands separators and the rounded
            // duration.
            ViewModel.GuestVMPerfDuration.Value = String.Format(text,  string.Format("{0:n0}",vmCount), timeString);
            // Options are rebuilt after GuestVmCalculation is set, because each option's enabled
            // state compares against it.
            this.SetDurationOptions(ViewModel);
        }
        #endregion

        #region Protected Methods 

        protected abstract Dictionary<IntPtr, DiskViewModel> AddDisks(Dictionary<IntPtr, DiskViewModel> existingDisks, Disk[] disks, TargetProtocol? protocol, ConnectionType connectionType);

        #endregion

        #region IBaseServerDiscoveryService

        public void InventoryModeDiscoveryComplete(SelectServersStepViewModel viewModel)
        {
            // The mode becomes Manual even when no capture starts below.
            AppRunner.Settings.CollectorMode = CollectorMode.Manual;
            // Capture starts here only when there are disks and the saved-options toggle is off.
            if (viewModel.Disks != null && viewModel.Disks.Count > 0 && !this.IsFeatureOptionsStepReplacementEnabled)
            {
                StartCapture(viewModel);
            }
        }
        /// <summary>
        /// Takes a set of disk models and returns an array of server models
        /// </summary>
        public ServerViewModel[] GetServers(IEnumerable<DiskViewModel> diskModels)
        {
            // Returns null rather than an empty array when there are no usable disks or servers.
            if (diskModels == null || diskModels.Count() < 1) { return null; }
            var disksWithServers = diskModels.Where(x => x.Disk != null && x.Disk.Server != null);
            if (disksWithServers == null || disksWithServers.Count() < 1) { return null; }

            
            var serverModels = new Dictionary<string, ServerViewModel>();
            disksWithServers.ToList().ForEach(x =>
            {
                // Servers are de-duplicated by name, and the first disk seen for a name supplies
                // its ServerViewModel.
                if (!serverModels.ContainsKey(x.ServerViewModel.Server.Name))
                {
                    serverModels.Add(x.ServerViewModel.Server.Name, x.ServerViewModel);
                }
            });

            return serverModels.Count <= 0 ? null : serverModels.Select(x => x.Value).ToArray();
        }
        public virtual void ResetViewModel()
        {
            ViewModel.Disks = null;
            // Also clears the shared target manager's captured guest VM count, not only this view
            // model.
            TargetManager.Instance.GuestVMsCaptured = 0;
        }

        #endregion

        #region Private Methods

        protected DropDownOptions CreateDropDownOptions(string token, TimeSpan time)
        {
            // An option is enabled only if the estimated guest VM time fits within it; otherwise
            // its label gets a trailing asterisk.
            bool isEnabled = this.CheckIfEnabled(time);

            return new DropDownOptions
            {
                Description = DisabledFormat(isEnabled, token),
                Time = time,
                IsEnabled = new NotifyObject<bool> { Value = isEnabled },
                ToolTip = Strings.GetString(Strings.StringIndex.DISABLE_PERF_COLLECTION_TOOLTIP)
            };
        }

        protected void StartCapture(SelectServersStepViewModel viewModel)
        {
            if (viewModel.IsInventoryMode)
            {
                // IsProcessing guards against starting a second save while one is running, and a
                // cancelled dialog leaves the state unchanged.
                if (!viewModel.IsProcessing && GetSaveLocation())
                {
                    viewModel.IsProcessing = true;
                    viewModel.StartCaptureButtonText = "Saving File";
                    _targetManager.InventoryOutputFileName = ExcelFileName;
                    _targetManager.Options = new TargetManagerOptions
                    {                        
                        CaptureApplications = viewModel.IncludeApplication.Value
                    };
                    _targetManager.SaveInventory();
                }
            }
            else
            {
                // For a timed run, the chosen duration is stored in settings before the current
                // asset type starts collecting.
                AppRunner.Settings.Duration = viewModel.SelectedDuration;
                AppRunner.Settings.CurrentAssetType.BeginCollection();
            }
        }

        private void SetDurationOptions(SelectServersStepViewModel viewModel)
        {
            if (viewModel == null) { return; }

            // Builds 11 options in order: 10 minutes; 4, 8, 12 and 24 hours; then 2 to 7 days.
            var dropDownOptions = new List<DropDownOptions>();

            var tenMinuteTime = new TimeSpan(0, 10, 0);


            var optionFormat = Strings.GetString(Strings.StringIndex.DURATION_OPTION_10_MINUTES);

            dropDownOptions.Add(CreateDropDownOptions(string.Format(optionFormat, 10), tenMinuteTime));

            optionFormat = Strings.GetString(Strings.StringIndex.DURATION_OPTION_HOURS);

            foreach (int hour in new System.Collections.Generic.List<int>() { 4, 8, 12, 24})
            {
                var hourTime = new TimeSpan(hour, 0, 0);

                dropDownOptions.Add(CreateDropDownOptions(string.Format(optionFormat, hour), hourTime));
            }

            var dayOption = Strings.GetString(Strings.StringIndex.DURATION_OPTION_DAYS);

            for (int index = 2; index <= 7; index++)
            {
                var dayTime = new TimeSpan((24 * index), 0, 0);

                dropDownOptions.Add(CreateDropDownOptions(string.Format(dayOption, index), dayTime));
            }

            // Defaults to 24 hours (1,440 minutes), unless a nonzero duration is already selected
            // and either the output is UploadNow or that duration is under 24 hours.
            int selectedMinutes = (int)TimeSpan.FromHours(24).TotalMinutes;

            if (viewModel.SelectedDuration.TotalHours != 0)
            {
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow || viewModel.SelectedDuration.TotalHours < 24)
                {
                    selectedMinutes = (int)viewModel.SelectedDuration.TotalMinutes;
                }
            }

            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<DropDownOptions>(dropDownOptions);            
            // The selection is matched on whole minutes, so the kept duration has to equal one of
            // the option times.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Time.TotalMinutes == selectedMinutes).Time;            
        }

        private bool CheckIfEnabled(TimeSpan time)
        {
            var calculation = GuestVmCalculation;
            return calculation <= time;
        }
        private string DisabledFormat(bool isEnabled, string description)
        {
            if (isEnabled){ return description; }
            return description + "*";
        }


        private bool GetSaveLocation()
        {
            using System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "Excel Files (*.xlsx)|*.xlsx";
            string fileExtension = ".xlsx";
            // With this toggle on, a vCenter present and at least one guest VM, the output becomes
            // a .zip instead of .xlsx.
            if (AppRunner.IsFeatureToggleEnabled("01-20_LO-9732_GUESTVMPERF_COLLECTOR_VMWAREEXCEL")
                && this.ViewModel.HasVCenter && this.ViewModel.GuestVMCount > 0)
            {
                saveFileDialog1.Filter = "ZIP files (*.zip)|*.zip";
                fileExtension = ".zip";
            }


            string path = Application.ExecutablePath;
            string filename = DateTime.Now.ToString("M_d_yyyy");

            string outputFileNamePrefix;
            outputFileNamePrefix = MetaFileHelper.IsUnregisteredUser ? "GartaTroPE_" : "GartaTro_";

            saveFileDialog1.InitialDirectory = null;
            saveFileDialog1.InitialDirectory = Path.GetDirectoryName(path);

            filename = outputFileNamePrefix + filename;
            // The suggested name is the prefix plus the current date in the executable's folder;
            // if that file exists, " (1)", " (2)" and so on are appended until the name is free.
            var fullPath = Path.Combine(Path.GetDirectoryName(path), filename + fileExtension);
            int index = 1;
            while (File.Exists(fullPath))
            {
                fullPath = Path.Combine(Path.GetDirectoryName(path), $"{filename} ({index++}){fileExtension}");
            }
            filename = Path.GetFileName(fullPath);
            saveFileDialog1.FileName = filename;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Only an OK result stores the path and returns true; any other result returns
                // false and leaves ExcelFileName unchanged.
                ExcelFileName = saveFileDialog1.FileName;
                return true;
            }
            return false;
        }
        #endregion
    }
}
