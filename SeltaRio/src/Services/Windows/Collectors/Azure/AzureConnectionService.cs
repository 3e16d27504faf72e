/*
 * Builds the credential page for an Azure connection, asking for client id, client secret, tenant
 * and subscription, and on Next connects through the collector session inside a progress modal.
 * The secret is held as a SecureString and converted to plain text only when the AzureConfig is
 * built just before connecting. A successful connection stores the asset adaptor and the
 * collection type "config" in the shared state manager and advances the controller. Errors are
 * reported in the modal. SetDurationOptions fills a separate duration dropdown on the same view
 * model type.
 */
using SeltaRio.Controllers.Windows.Collectors.Azure;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using GartaTro.AssetType.Azure.Config;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using SeltaRio.Controllers.Modals.Workloads;

namespace SeltaRio.Services.Windows.Collectors.Azure
{
    public sealed class AzureConnectionService : ServiceBase<AzureConnectionController, CloudConnectionViewModel>
    {
        /// <summary>
        /// Advances the wizard after a successful connection.
        /// </summary>
        private readonly AzureConnectionController _controller;
        /// <summary>
        /// Receives the connected asset adaptor and collection type for later use.
        /// </summary>
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public AzureConnectionService(AzureConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // Fills the inherited view model field. The modal controller is assigned after this,
            // which causes no problem because it is used only once Next runs.
            _viewModel = GetViewModel();

            _progressModalController = new ProgressModalController();
        }

        public override CloudConnectionViewModel GetViewModel()
        {
            // Tenant and subscription inputs are switched on here, and the access key and secret
            // fields are reused for the client id and client secret.
            var viewModel = new CloudConnectionViewModel()
            {
                ParagraphOne = string.Format(
                    Strings.GetString(Strings.StringIndex.CloudCollectorConnectionTxt),
                    "https://support.gartatro.com/hc/en-us/articles/1260802108929-Azure-Credentials-Creation"),
                AccessKeyLabel = Strings.GetString(Strings.StringIndex.ClientIdText),
                AccessSecretLabel = Strings.GetString(Strings.StringIndex.ClientSecretText),
                TenantLabel = Strings.GetString(Strings.StringIndex.TenantIdText),
                SubscriptionLabel = Strings.GetString(Strings.StringIndex.SubscriptionText),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CancelText),
                NextButtonText = Strings.GetString(Strings.StringIndex.NextText),
                IsPerformanceOptionAvailable = false,
                IsTenantEnabled = true,
                IsSubscriptionEnabled = true,
                AccessKeySecret = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.AwsSecretAccessKeyLabel),
                    Value = new SecureString()
                }
            };

            // All four inputs are required. Next stays disabled until the secret has at least one
            // character and the client id, tenant and subscription texts are all non-empty.
            bool canProceed(object x)
            {
                return viewModel.AccessKeySecret.Value.Length > 0 &&
                       !string.IsNullOrEmpty(viewModel.AccessKeyText) &&
                       !string.IsNullOrEmpty(viewModel.TenantText) &&
                       !string.IsNullOrEmpty(viewModel.SubscriptionText);
            }

            void proceed(object x)
            { ConnectToTarget(viewModel); }

            // Cancel resets the collector run with no output option.
            void cancel(object x)
            { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true); }

            viewModel.CancelButtonAction = new RelayCommand(x => cancel(x));
            viewModel.NextButtonAction = new RelayCommand(canProceed, proceed);

            return viewModel;
        }

        /// <summary>
        /// Builds 10 minutes, 4, 8, 12 and 24 hours in that order and preselects the 24-hour entry.
        /// The TotalHours of 1.00:00:00 is exactly 24, so the match is found.
        /// </summary>
        public void SetDurationOptions(CloudConnectionViewModel viewModel)
        {
            var hourToken = Strings.GetString(Strings.StringIndex.HoursTokenText);
            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, hourToken);

            viewModel.DurationOptions =
           new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            viewModel.SelectedDuration = viewModel.DurationOptions.
                FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        /// <example>AddMinuteDurationToDropdown([options], "{0} hours")</example>
        private static void AddMinuteDurationToDropdown(
            List<KeyValuePair<TimeSpan, string>> options,
            string hourToken)
        {
            var minuteToken = Strings.GetString(Strings.StringIndex.MinutesTokenText);
            // A single 10-minute option comes before the hour options.
            options.Add(new KeyValuePair<TimeSpan, string>(
                new TimeSpan(hours: 0, minutes: 10, seconds: 0),
                string.Format(minuteToken, 10)));

            //hours
            foreach (int duration in new[] { 4, 8, 12, 24 })
            {
                // For a duration of 12, the key is 12:00:00 and the label is hourToken formatted
                // with 12.
                var timeSpan = new TimeSpan(hours: duration, minutes: 0, seconds: 0);
                options.Add(new KeyValuePair<TimeSpan, string>(
                    timeSpan,
                    string.Format(hourToken, duration)));
            }
        }

        private void ConnectToTarget(CloudConnectionViewModel viewModel)
        {
            // Built before the modal opens; the secret becomes a plain string here.
            var config = GetConnectionOptions(viewModel);

            Progress<double> progress = new Progress<double>();
            // The token goes to the connection call while the source goes to the modal, letting
            // the modal cancel the connect.
            var cancellationTokenSource = new CancellationTokenSource();

            _progressModalController.ShowProgress(
                    "Azure",
                    cancellationTokenSource,
                    async proc =>
                    {
                        // Forwards every progress value to the modal's reporter.
                        progress.ProgressChanged += (s, e) => { proc.Report(e); };
                        // The enum name "Azure" selects the connector, and the AzureConfig is
                        // passed as a JObject.
                        var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.Azure.ToString(), JObject.FromObject(config), progress, cancellationTokenSource.Token);
                        var collectionType = "config";
                        // These are literal key names, so readers must match them exactly.
                        _stateManager.Add("AssetAdaptor", assetAdaptor);
                        _stateManager.Add("CollectionType", collectionType);
                    },
                    e =>
                    {
                        // AzureConnectorException supplies its own Title for the error heading.
                        // Other exceptions use "Error".
                        if (e is GartaTro.AssetType.Azure.Exceptions.AzureConnectorException)
                        {
                            _progressModalController.ReportError(((GartaTro.AssetType.Azure.Exceptions.AzureConnectorException)e).Title, e.Message, e);
                        }
                        else
                        {
                            _progressModalController.ReportError("Error", e.Message, e);
                        }
                    },
                    () => _controller.GoNext(false));
        }

        /// <summary>
        /// Maps the generic access key fields onto ClientId and ClientSecret, and the tenant and
        /// subscription texts onto their ids, without trimming.
        /// </summary>
        private AzureConfig GetConnectionOptions(CloudConnectionViewModel viewModel)
        {
            return new AzureConfig
            {
                ClientId = viewModel.AccessKeyText,
                ClientSecret = GetPasswordFromSecureString(viewModel.AccessKeySecret.Value),
                TenantId = viewModel.TenantText,
                SubscriptionId = viewModel.SubscriptionText
            };
        }

        /// <summary>
        /// Reads the SecureString's contents through a NetworkCredential with an empty user name.
        /// Null input throws ArgumentNullException.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null) { throw new ArgumentNullException("str"); }

            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
