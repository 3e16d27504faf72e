/*
 * Drives the PowerStore credential step: the user enters an address, username and password and
 * picks a performance duration, and Next opens the asset connection. The view model is built once
 * in the constructor, cached in _viewModel and returned as-is by GetViewModel. That caching is why
 * the duration dropdown, filled by SetDurationOptions, is populated only once. ConnectToTarget
 * turns the inputs into a PowerStoreConfig, runs the connection inside a progress modal, and on a
 * non-null adaptor records a single-entry targets list, the adaptor and the "config" collection
 * type before the wizard advances.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.PowerStore;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Attributes;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.PowerStore.Config;
using GartaTro.Collector.Common.Helper;
using IAssetAdaptor = GartaTro.Collector.Next.Interfaces.IAssetAdaptor;
using IAssetTypeProvider = GartaTro.Collector.Next.Interfaces.IAssetTypeProvider;

namespace SeltaRio.Services.Windows.Collectors.PowerStore
{
    [Dependency(typeof(IPowerStoreConnectionService))]
    public sealed class PowerStoreConnectionService : ServiceBase<PowerStoreConnectionController, ClusterSelectionViewModel>
    {
        #region Fields
        private readonly PowerStoreConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;
        #endregion

        #region Constructor
        public PowerStoreConnectionService(PowerStoreConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // Built once here; GetViewModel hands back this same instance, so field values survive
            // when the step is shown again.
            _viewModel = BuildViewModel();
            // Assigned after the view model; the modal is used only when Next is clicked.
            _progressModalController = new ProgressModalController();
        }

        #endregion

        #region Methods

        #region Concrete Implementation

        private ClusterSelectionViewModel BuildViewModel()
        {
            var viewModel = new ClusterSelectionViewModel
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.EnterPowerStoreAuthenticationParagraphOne),
                AddressLabel = Strings.GetString(Strings.StringIndex.ClusterAddress),
                ConfigAndPerformanceLabel = Strings.GetString(Strings.StringIndex.ConfigurationAndPerformance),
                ConfigOnlyLabel = Strings.GetString(Strings.StringIndex.ConfigurationOnly),
                DurationLabel = Strings.GetString(Strings.StringIndex.PerformanceCollectionDuration),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                IsPerformanceOptionAvailable = false,
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString()
                }
            };

            viewModel.CancelButtonAction = new RelayCommand(_ => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });

            // The password is checked by Length on the SecureString itself, so it is never
            // converted to plain text just to validate; whitespace-only address or username still
            // passes.
            viewModel.NextButtonAction = new RelayCommand(_ => !string.IsNullOrEmpty(viewModel.AddressText) &&
                                                                !string.IsNullOrEmpty(viewModel.UsernameText) &&
                                                                viewModel.Password.Value.Length > 0, _ => { ConnectToTarget(viewModel); });

            // Fills the duration list before the view model is returned; it takes the local
            // instance because _viewModel is not yet set.
            SetDurationOptions(viewModel);

            return viewModel;
        }

        #endregion

        #region Interface Contract Implementation

        public override ClusterSelectionViewModel GetViewModel()
        {
            return _viewModel;
        }

        #endregion

        /// <summary>
        /// Public, so it can rebuild the dropdown on a given view model; each call replaces the
        /// whole collection and resets the selection.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            const int defaultHours = 24;

            var hourToken = Strings.GetString(Strings.StringIndex.HoursWithVariable);

            var options = new List<KeyValuePair<TimeSpan, string>>();
            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // Picks 24 hours from the list; if no entry matched, FirstOrDefault would yield a
            // default pair whose key is TimeSpan.Zero.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == defaultHours).Key;
        }

        /// <summary>
        /// Produces six entries in order: 10 minutes, then 4, 8, 12, 24 and 48 hours.
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var minToken = Strings.GetString(Strings.StringIndex.Minutes60To240Range);
            // The minute entry's label comes from a format string filled with 10.
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(hours: 0, minutes: 10, seconds: 0), string.Format(minToken, 10)));

            foreach (var hours in new[] { 4, 8, 12, 24, 48 })
            {
                var duration = new TimeSpan(hours, minutes: 0, seconds: 0);
                // For example, hours 8 gives a TimeSpan of 08:00:00 labelled with the hour format
                // string filled with 8.
                options.Add(new KeyValuePair<TimeSpan, string>(duration, string.Format(hourToken, hours)));
            }
        }

        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            var connectionOptions = GetConnectionOptions(viewModel);

            var progress = new Progress<double>();

            var cancelTokenSource = new CancellationTokenSource();

            // The work delegate connects and stores state, the exception delegate reports
            // failures, and the final delegate advances the wizard.
            _progressModalController.ShowProgress(connectionOptions.Host, cancelTokenSource, async (proc) =>
                {
                    progress.ProgressChanged += (s, e) => { proc.Report(e); };
                    // Keeps the host for the targets list shown on later steps.
                    var target = connectionOptions.Host;
                    // The config is serialized to a JObject; the token source shared with the
                    // modal allows cancelling from it.
                    var response = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.PowerStore.ToString(), JObject.FromObject(connectionOptions), progress, cancelTokenSource.Token);
                    // A null response writes no state at all, but the final delegate still calls
                    // GoNext.
                    if (response != null)
                    {
                        // Later steps read a single target built from the entered host under the
                        // "Targets" key, with localized column headers.
                        var targets = new TargetsInformation
                        {
                            StatusHeader = Strings.GetString(Strings.StringIndex.Status),
                            TargetHeader = Strings.GetString(Strings.StringIndex.NameAddress),
                            Targets = new List<TargetViewModel> { new TargetViewModel(target) }
                        };
                        _stateManager.Add("Targets", targets);
                        // The explicit type argument stores the value as IAssetAdaptor under
                        // "AssetAdaptor", the same key the other collectors use.
                        _stateManager.Add<IAssetAdaptor>("AssetAdaptor", response);
                        // Recorded as "config" even though the view model has duration options;
                        // the selected duration is not passed into the config.
                        _stateManager.Add(nameof(CollectionType), CollectionType.Config.ToString().ToLower());
                    }
                }, exception: (e) =>
                {
                    // Failures are shown in the modal and the wizard stays on this step.
                    _progressModalController.ReportError("Error", e.Message, e);
                }, () =>
                {
                    _controller.GoNext();
                }
            );
        }

        /// <summary>
        /// Builds a new config per attempt; certificate errors are set to not be ignored, so the
        /// connection keeps the default certificate validation.
        /// </summary>
        private PowerStoreConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            var options = new PowerStoreConfig
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
                IgnoreServerCertificateErrors = false,
            };

            return options;
        }

        private string GetPasswordFromSecureString(SecureString str)
        {
            // Throws rather than returning an empty password.
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            // Converts the SecureString to a plain string through NetworkCredential; the empty
            // username is unused.
            var returnvalue = new NetworkCredential(string.Empty, str).Password;
            return returnvalue;
        }


        #endregion
    }
}
