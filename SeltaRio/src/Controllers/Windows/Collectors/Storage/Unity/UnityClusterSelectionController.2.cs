/*
 * Connection step for CollectionType.Unity. It takes a host, user name and password, and opens an
 * asset connection through the collector session while a progress modal is shown. The controller
 * only binds a _ClusterSelectionControl to the view model its service builds and fills in the
 * duration choices. After a non-null adaptor comes back, the service stores the target list, the
 * adaptor and a collection-type string in the StateManager. GetArchivesRangeAsync reads the
 * adaptor from state again and writes the chosen archive range onto it. ShowProgress gets the
 * work, an error handler and a callback that moves the wizard on.
 */
using Collector.UI.Common.ExtensionMethods;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controls.Windows.Collectors.NetApp;
using SeltaRio.Helper;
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
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using static DotNetPLog.Strings;
using static SeltaRio.Utility.Helper.UtilityHelper;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.Unity
{
    public class UnityClusterSelectionController : CustomLinkedListController
    {
        public UnityClusterSelectionController(StateManager stateManager) : base(new _ClusterSelectionControl())
        {
            UnityClusterSelectionService service = new UnityClusterSelectionService(this, stateManager);
            _panel.DataContext = service.GetViewModel();
            ClusterSelectionViewModel viewModel = (ClusterSelectionViewModel)_panel.DataContext;
            // Duration options are filled after binding, on the same view model instance that now
            // serves as the data context.
            service.SetDurationOptions(viewModel);
        }
    }

    /// <summary>
    /// Builds and drives the connection view model; the controller given to the base is the one
    /// later told to go to the next step.
    /// </summary>
    public class UnityClusterSelectionService : ServiceBase<UnityClusterSelectionController, ClusterSelectionViewModel>
    {
        private readonly ProgressModalController _progressModalController;
        public readonly StateManager _stateManager;
        /// <summary>
        /// Trace entries from this class go to AppRunner.Trace with the class name as context.
        /// </summary>
        private readonly ITrace _trace = new ContextLogger(AppRunner.Trace, nameof(UnityClusterSelectionService));
        public UnityClusterSelectionService(UnityClusterSelectionController controller, StateManager stateManager) : base(controller)
        {
            _stateManager = stateManager;
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            // Labels come from localized strings, and the password starts as an empty
            // SecureString.
            ClusterSelectionViewModel _viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = GetString(StringIndex.ClusterSelection_UnityParagraph),
                AddressLabel = GetString(StringIndex.ClusterSelection_UnityAddressLabel),
                UsernameLabel = GetString(StringIndex.ClusterSelection_UnityUsernameLabel),
                CancelButtonText = GetString(StringIndex.UI_CancelButtonText),
                NextButtonText = GetString(StringIndex.UI_NextButtonText),
                Password = new SecureStringField
                {
                    Label = GetString(StringIndex.ClusterSelection_UnityPasswordLabel),
                    Value = new SecureString()
                },
                WithPerformanceCollection = false
            };

            // Cancel resets the whole collector process, not only this step.
            _viewModel.CancelButtonAction = new RelayCommand(x =>
            {
                AppRunner.ResetCollectorProcess();
            });

            _viewModel.CollectionType = CollectionType.Unity;
            // Performance options are turned off for this asset type, together with
            // WithPerformanceCollection set to false above.
            _viewModel.IsPerformanceOptionAvailable = false;

            _viewModel.NextButtonAction = new RelayCommand(x =>
            {
                // The first delegate allows Next only with a non-empty address, a non-empty user
                // name and at least one password character; a filled address and user with an
                // empty password keep it disabled.
                return !string.IsNullOrEmpty(_viewModel.AddressText) &&
                        !string.IsNullOrEmpty(_viewModel.UsernameText) &&
                        _viewModel.Password.Value.Length > 0;
            }, x =>
            {
                ConnectToAdaptor(_viewModel);
            });
            return _viewModel;
        }

        /// <summary>
        /// Copies the typed fields into a UnityConfig and turns the password into a plain string at
        /// the same time.
        /// </summary>
        private UnityConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            var _connectionOptions = new UnityConfig()
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                User = viewModel.UsernameText
            };
            return _connectionOptions;
        }

        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            // NetworkCredential turns the SecureString into an ordinary string through its
            // Password property; the user name is left empty because only the password is read.
            NetworkCredential networkCred = new NetworkCredential(string.Empty, str);
            return networkCred.Password;
        }

        private void ConnectToAdaptor(ClusterSelectionViewModel viewModel)
        {
            UnityConfig _connectionOptions = GetConnectionOptions(viewModel);
            // A new progress reporter and cancellation source are made for each attempt; the
            // source goes to the modal, and its token goes to MakeAssetConnection.
            Progress<double> _progress = new Progress<double>();
            var _cancellationTokenSource = new CancellationTokenSource();

                    _progressModalController.ShowProgress(_connectionOptions.Host, _cancellationTokenSource, async proc =>
                    {
                        // Every progress value raised during the connection is passed on to the
                        // modal's reporter.
                        _progress.ProgressChanged += (s, e) =>
                        {
                            proc.Report(e);
                        };

                 // The asset type's name and the config serialized as a JObject are what the
                 // collector session gets to open the connection.
                 var _adaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Unity.ToString(), JObject.FromObject(_connectionOptions), _progress, _cancellationTokenSource.Token);
                        // A null adaptor stores nothing and asks for no range, and the work ends
                        // without an error.
                        if (_adaptor != null)
                        {
                    const string collectionType = "configAndPerformance";

                            // The target list holds only the host that was typed in, under
                            // localized status and address headers.
                            TargetsInformation _targetInfo = new TargetsInformation()
                            {
                                StatusHeader = GetString(StringIndex.ClusterSelection_UnityStatusHeader),
                                TargetHeader = GetString(StringIndex.ClusterSelection_UnityAddressHeader),
                                Targets = new System.Collections.Generic.List<TargetViewModel>() { new TargetViewModel(_connectionOptions.Host) }
                            };

                            // These keys are read by later steps; "AssetAdaptor" in particular is
                            // read again by GetArchivesRangeAsync, so it must be stored before
                            // that call.
                            _stateManager.Add("Targets", _targetInfo);
                            _stateManager.Add("AssetAdaptor", _adaptor);
                            _stateManager.Add("CollectionType", collectionType);


                // Progress forwarding is attached before the connection, so progress raised
                // during this query is passed to the modal.
                await GetArchivesRangeAsync();
                        }
                    }, ex =>
                    {
                        // An ArgumentException closes the modal and shows an error with a help
                        // button, with the exception message after a fixed prefix. Any other
                        // exception is reported inside the modal.
                        if (ex is ArgumentException)
                        {
                            _progressModalController.CloseModal();
                            MessageModalHandler.ShowError(new SeltaRio.Models.MessageDisplaySettings.Settings.ErrorDisplaySettings("Error", "Invalid argument value for " + ex.Message, ex)
                            {
                                ShowHelpButton = true
                            });
                            return;
                        }
                        _progressModalController.ReportError("Error", ex.Message, ex);
                    }, () =>
            {
                    // The completion callback moves the wizard to the next step through the
                    // controller.
                    _controller.GoNext();
                   });
        }
        /// <summary>
        /// Fills the duration choices with whole days from 3 to 7 and selects the entry whose
        /// minutes match the earlier choice; a null view model is ignored.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            if (viewModel == null)
                return;

            var durationOptions = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<TimeSpan, string>>();
       var durationText = GetString(StringIndex.Auto3ParProfilePeriod_AnyDurationOptionDisplayText);
       var hourText = GetString(StringIndex.Auto3ParProfilePeriod_DurationOptionDisplayText);
       // Each entry pairs a TimeSpan with display text formatted with the day count; for example,
       // 72 hours is shown with 3.
       durationOptions.Add(new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(72, 0, 0), string.Format(hourText, 3)));
            durationOptions.Add(new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(96, 0, 0), string.Format(hourText, 4)));
            durationOptions.Add(new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(120, 0, 0), string.Format(hourText, 5)));
            durationOptions.Add(new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(144, 0, 0), string.Format(hourText, 6)));
            durationOptions.Add(new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(168, 0, 0), string.Format(hourText, 7)));


            // Computed before DurationOptions is replaced because it reads the current
            // SelectedDuration; 72 hours gives a fallback of 4320 minutes.
            double selectedMinutes = getSelectedMinutes(72, viewModel);

            // In UploadNow mode, a 2 day entry is added at the front of the list.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow)
            {
        hourText = GetString(StringIndex.Auto3ParProfilePeriod_DurationOptionDisplayText);
                // Inserting at index 0 keeps the list ascending: 2, 3, 4, 5, 6, 7 days.
                durationOptions.Insert(0, new System.Collections.Generic.KeyValuePair<TimeSpan, string>(new TimeSpan(2 * 24, 0, 0), string.Format(hourText, 2)));
            }

            viewModel.DurationOptions = new System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<TimeSpan, string>>(durationOptions);
            // When no entry has exactly the selected minutes, FirstOrDefault returns a default
            // pair whose Key is TimeSpan.Zero. In UploadNow mode, an earlier 96-hour choice gives
            // 5760 minutes and selects the 4-day entry; in any other mode it falls back to 4320
            // and the 3-day entry.
            viewModel.SelectedDuration = viewModel.DurationOptions
                .FirstOrDefault(x => x.Key.TotalMinutes == selectedMinutes)
                .Key;
        }

        /// <summary>
        /// Uses hours times 60 unless a non-zero duration is already chosen and either the mode is
        /// UploadNow or that duration is shorter than the given hours. For example, with 72 hours
        /// and an earlier 48-hour choice outside UploadNow, the result is 2880.
        /// </summary>
        private int getSelectedMinutes(int hours, ClusterSelectionViewModel viewModel)
        {
            int selectedMinutes = hours * 60; // default is 3 days

            TimeSpan? selectedDurationValue = viewModel.SelectedDuration;

            if (selectedDurationValue.HasValue && selectedDurationValue.Value.TotalHours != 0)
            {
                if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow || selectedDurationValue.Value.TotalHours < hours)
                    selectedMinutes = (int)selectedDurationValue.Value.TotalMinutes;
            }
            return selectedMinutes;
        }

        /// <summary>
        /// Queries archive information from the stored adaptor, then inside AppRunner.Invoke asks
        /// the user for a range and writes the chosen start, end and duration onto the adaptor.
        /// </summary>
        private async Task GetArchivesRangeAsync()
        {
            // The cast needs the stored adaptor to be a UnityAdaptor; any other type throws an
            // InvalidCastException.
            var adaptor = (UnityAdaptor)_stateManager.Get<IAssetAdaptor>("AssetAdaptor");

            var archivesInfo = await adaptor.QueryAsync<UnityArchivesInformation>();
            AppRunner.Invoke(() =>
            {
                // The range prompt starts from the archive's start time and duration; a null
                // response leaves the adaptor unchanged.
                DateRangeResponseModel archivesRange = UtilityHelper.GetDateRangeSelectionResponse(archivesInfo.ArchivesStartTime, archivesInfo.ArchivesDuration);
                if (archivesRange != null)
                {
                    var startTime = archivesRange.DateRangeViewModel.StartDateTime.DateTimeSelected;
                    var endTime = archivesRange.DateRangeViewModel.EndDateTime.DateTimeSelected;
                    // The duration is the tick difference between the two chosen times; for
                    // example, 00:00 to 06:00 on the same day gives six hours.
                    var duration = TimeSpan.FromTicks(endTime.Ticks - startTime.Ticks);
                    adaptor.SelectedStartTime = startTime;
                    adaptor.SelectedEndTime = endTime;
                    adaptor.SelectedDuration = duration;

                    // The times are written before the cancel check, so a cancelled prompt still
                    // stores them before the collector process is reset.
                    if (archivesRange.IsCancelled)
                    {
                        AppRunner.Invoke(() =>
                        {
                            _trace.Info("User cancelled after being prompted for Unity archive range.");
                            AppRunner.ResetCollectorProcess();
                        });
                    }
                }
            });
        }
    }
}
