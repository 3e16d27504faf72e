/*
 * Builds the Unity connection step. The controller creates the page and binds it to a view model
 * from UnityClusterSelectionService. The service collects host, user name and password, tracks SSL
 * verification through its base class, and on Next opens an asset connection inside a progress
 * modal. A successful connection stores the target list, the adaptor and the collection type in
 * the state manager. It then prompts for an archive date range, which is written onto the adaptor
 * before the wizard moves on. The service also fills the duration choices shown on the page.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.DataModels.Unity;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Helper;
using GartaTro.AssetType.Unity;
using GartaTro.AssetType.Unity.Config;
using GartaTro.AssetType.Unity.Helpers;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.Unity
{
    public class UnityClusterSelectionController : CustomLinkedListController
    {
        /// <summary>
        /// The guards run before anything is built. The service's cached view model is both bound
        /// as the DataContext and read back to fill the duration options.
        /// </summary>
        public UnityClusterSelectionController(IStateManager stateManager, ITrace tracer,
            ISslVerificationService sslVerificationService) : base(new _ClusterSelectionControl())
        {
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(tracer, nameof(tracer));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));

            var service = new UnityClusterSelectionService(this, stateManager, sslVerificationService, tracer);
            _panel.DataContext = service.GetViewModel();
            var vm = (ClusterSelectionViewModel)_panel.DataContext;
            service.SetDurationOptions(vm);
        }
    }

    /// <summary>
    /// The base class overrides below read the address and read or write the SSL verification state
    /// on the same view model that GetViewModel builds.
    /// </summary>
    public class UnityClusterSelectionService : SslConnectionServiceBase<UnityClusterSelectionController, ClusterSelectionViewModel>
    {
        private readonly UnityClusterSelectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        protected override string LogPrefix => "Unity";
        /// <summary>
        /// Format for the SSL check address, with one placeholder for the host.
        /// </summary>
        protected override string SslVerificationUrl => "https://{0}/";

        protected override string GetAddress() => _viewModel.AddressText;
        protected override bool HasEndpointChanged() => _viewModel.HasEnpointChanged();
        protected override SslVerificationState GetSslVerificationState() => _viewModel.SslVerificationState;
        protected override void SetSslVerificationState(SslVerificationState state) => _viewModel.SslVerificationState = state;

        public UnityClusterSelectionService(UnityClusterSelectionController controller, IStateManager stateManager,
            ISslVerificationService sslVerificationService, ITrace logger)
            : base(controller, sslVerificationService, logger)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // Caching the view model here makes every later GetViewModel call, including the
            // controller's, return this same instance.
            _viewModel = GetViewModel();

            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            if (_viewModel != null)
            {
                return _viewModel;
            }

            // Performance collection is turned off and not offered on this page. The password
            // starts as an empty SecureString, so validation always has a non-null value to read.
            var viewModel = new ClusterSelectionViewModel(true)
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.UnityAuthenticationHintText),
                AddressLabel = Strings.GetString(Strings.StringIndex.HostLabelText),
                UsernameLabel = Strings.GetString(Strings.StringIndex.UsernameLabelText),
                CancelButtonText = Strings.GetString(Strings.StringIndex.BackButtonText),
                NextButtonText = Strings.GetString(Strings.StringIndex.ConnectButtonText),
                WithPerformanceCollection = false,
                IsPerformanceOptionAvailable = false,                
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.PasswordLabelText),
                    Value = new SecureString()
                }

            };

            // These local functions capture this viewModel instance, so the Next command always
            // validates and connects using the object that was bound.
            bool CanNextButtonActionExecute(object parameter) => ValidateAuthenticationInputs(viewModel);
            void NextButtonAction(object parameter) => ConnectToAdaptor(viewModel);

            // Back resets the whole collector process instead of stepping back one page.
            viewModel.CancelButtonAction = new RelayCommand((_) => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true); });
            viewModel.NextButtonAction = new RelayCommand(CanNextButtonActionExecute, NextButtonAction);
            // The endpoint baseline is saved when the address field gains focus. Losing focus runs
            // the base class's asynchronous OnServerAddressLostFocus.
            viewModel.ServerAddressGotFocusCommand = new RelayCommand((_) => { viewModel.SaveEndpointBaseline(); });
            viewModel.ServerAddressLostFocusCommand = new AsyncCommand(OnServerAddressLostFocus);
            viewModel.CollectionType = CollectionType.Unity;
            return viewModel;
        }

        private UnityConfig GetConnectionOptions(ClusterSelectionViewModel viewModel) => new UnityConfig
        {
            Host = viewModel.AddressText,
            Password = GetPasswordFromSecureString(viewModel.Password.Value),
            User = viewModel.UsernameText
        };

        /// <summary>
        /// Converts the SecureString to a plain string through NetworkCredential. An empty
        /// SecureString yields an empty string, which ValidateAuthenticationInputs treats as
        /// missing.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            Enforce.NotNull(str, nameof(str));
            var networkCredential = new NetworkCredential(string.Empty, str);
            return networkCredential.Password;
        }

        /// <summary>
        /// Builds the UnityConfig from the current inputs and runs the connection inside the
        /// progress modal. proc connects and stores state, processError decides how a failure is
        /// shown, and postProcess is given GoNext to advance the wizard.
        /// </summary>
        private void ConnectToAdaptor(ClusterSelectionViewModel viewModel)
        {
            UnityConfig connectionOptions = GetConnectionOptions(viewModel);

            var progress = new Progress<double>();
            var cancellationTokenSource = new CancellationTokenSource();
            _progressModalController.ShowProgress(connectionOptions.Host, cancellationTokenSource,
                async proc =>
                {
                    // Reports on the shared Progress, from the connection on, are forwarded to the
                    // modal's reporter.
                    progress.ProgressChanged += (s, e) =>
                    {
                        proc.Report(e);
                    };

                    IAssetAdaptor assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Unity.ToString(), JObject.FromObject(connectionOptions), progress, cancellationTokenSource.Token);

                    // A null adaptor skips the state writes and the archive prompt.
                    if (assetAdaptor != null)
                    {
                        string collectionType = "configAndPerformance";

                        TargetsInformation targetDetails = new TargetsInformation()
                        {
                            StatusHeader = Strings.GetString(Strings.StringIndex.TargetStatusText),
                            TargetHeader = Strings.GetString(Strings.StringIndex.HostNameLabel),
                            Targets = new List<TargetViewModel>()
                            {
                                new TargetViewModel(connectionOptions.Host),
                            }
                        };
                        // AssetAdaptor must be stored before GetArchivesRangeAsync runs, because
                        // that method reads it back from the state manager and casts it to
                        // UnityAdaptor.
                        _stateManager.Add("Targets", targetDetails);
                        _stateManager.Add("AssetAdaptor", assetAdaptor);
                        _stateManager.Add("CollectionType", collectionType);

                        await GetArchivesRangeAsync();
                    }
                },
                e =>
                {
                    // An ArgumentException closes the progress modal and opens a separate error
                    // dialog with a help button, naming the argument from the exception message.
                    // Any other exception is reported inside the progress modal.
                    if (e is ArgumentException)
                    {
                        _progressModalController.CloseModal();
                        MessageModalHandler.ShowError(new Models.MessageDisplaySettings.Settings.ErrorDisplaySettings(
                            title: "Error",
                            message: $"Invalid argument value for {e.Message}",
                            e,
                            ModalButtonType.Ok)
                        { ShowHelpButton = true });
                    }
                    else
                    {
                        _progressModalController.ReportError("Error", e.Message, e);
                    }
                },
                () => _controller.GoNext()
            );
        }

        /// <summary>
        /// Builds the duration choices from the output option and the view model's current
        /// selection. A null view model is left unchanged.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            var durationOptions = new List<KeyValuePair<TimeSpan, string>>();
            

            var durationLabelFormat = Strings.GetString(Strings.StringIndex.DurationHoursLabelFormat);

            // The five base entries cover 72 to 168 hours in 24-hour steps, labelled by formatting
            // 3 to 7 into DurationHoursLabelFormat.
            var threeDays = new TimeSpan(72, 0, 0);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(threeDays, string.Format(durationLabelFormat, 3)));
            var fourDays = new TimeSpan(96, 0, 0);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(fourDays, string.Format(durationLabelFormat, 4)));
            var fiveDays = new TimeSpan(120, 0, 0);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(fiveDays, string.Format(durationLabelFormat, 5)));
            var sixDays = new TimeSpan(144, 0, 0);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(sixDays, string.Format(durationLabelFormat, 6)));
            var sevenDays = new TimeSpan(168, 0, 0);
            durationOptions.Add(new KeyValuePair<TimeSpan, string>(sevenDays, string.Format(durationLabelFormat, 7)));

            // The default is 72 hours (4320 minutes) unless getSelectedMinutes keeps the existing
            // selection.
            int selectedMinutes = getSelectedMinutes(hours: 72, viewModel);

            // In UploadNow mode, a 2-day (48-hour) entry is added before the five base entries.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow)
            {
                var hourDescriptionFormat = Strings.GetString(Strings.StringIndex.DurationHoursLabelFormat);

                durationOptions.Insert(0, new KeyValuePair<TimeSpan, string>(new TimeSpan(2 * 24, 0, 0), string.Format(hourDescriptionFormat, 2)));
            }

            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<TimeSpan, string>>(durationOptions);
            // FirstOrDefault takes the first entry whose length equals selectedMinutes. For
            // example, 4320 minutes selects the 72-hour base entry.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalMinutes == selectedMinutes).Key;
        }
        /// <summary>
        /// Returns hours * 60 unless a non-zero duration is already selected and either the output
        /// option is UploadNow or that duration is shorter than hours. Example: with 96 hours
        /// selected and no UploadNow, 96 is not shorter than 72, so 4320 is returned. With
        /// UploadNow, 5760 is returned.
        /// </summary>
        private int getSelectedMinutes(int hours, ClusterSelectionViewModel viewModel)
        {
            var selectedMinutes = hours * 60;

            if (viewModel.SelectedDuration.TotalHours != 0)
            {
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow || viewModel.SelectedDuration.TotalHours < hours)
                {
                    selectedMinutes = (int)viewModel.SelectedDuration.TotalMinutes;
                }
            }

            return selectedMinutes;
        }
        /// <summary>
        /// Queries the archive start and duration from the stored adaptor. Then, on the UI thread,
        /// it prompts for a date range and writes the chosen start, end and their difference onto
        /// the adaptor.
        /// </summary>
        private async Task GetArchivesRangeAsync()
        {
            var adaptor = (UnityAdaptor)_stateManager.Get<IAssetAdaptor>("AssetAdaptor");
            var archivesInfo = await adaptor.QueryAsync<UnityArchivesInformation>(null, CancellationToken.None);

            AppRunner.Invoke(() =>
            {
                var dateRangeResponse = UtilityHelper.GetDateRangeSelectionResponse(archivesInfo.ArchivesStartTime, archivesInfo.ArchivesDuration);
                // A null response leaves the adaptor's selected range untouched.
                if (dateRangeResponse != null)
                {
                    var startTime = dateRangeResponse.DateRangeViewModel.StartDateTime.DateTimeSelected;
                    var endTime = dateRangeResponse.DateRangeViewModel.EndDateTime.DateTimeSelected;
                    // Example: a start of 10:00 and an end of 16:00 the next day give a duration
                    // of 30 hours.
                    var duration = TimeSpan.FromTicks(endTime.Ticks - startTime.Ticks);
                    
                    adaptor.SelectedStartTime = startTime;
                    adaptor.SelectedEndTime = endTime;
                    adaptor.SelectedDuration = duration;
                    
                    // The range is written before this check, so a cancelled prompt still sets it
                    // on the adaptor before the collector process is reset.
                    if (dateRangeResponse.IsCancelled)
                    {
                        AppRunner.Invoke(() =>
                        {
                            _logger.Info($"User cancelled after being prompted for Unity archive range.");

                            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Next is enabled only when address, password and user name are all non-empty and the SSL
        /// check is neither running nor failed.
        /// </summary>
        private bool ValidateAuthenticationInputs(ClusterSelectionViewModel viewModel)
        {
            return !string.IsNullOrEmpty(viewModel.AddressText) &&
                   !string.IsNullOrEmpty(GetPasswordFromSecureString(viewModel.Password.Value)) &&
                   !string.IsNullOrEmpty(viewModel.UsernameText) &&
                   viewModel.SslVerificationState != SslVerificationState.InProgress &&
                   viewModel.SslVerificationState != SslVerificationState.Error;
        }
    }
}
