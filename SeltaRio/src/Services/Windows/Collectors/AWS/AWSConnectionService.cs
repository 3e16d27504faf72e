/*
 * Builds the credential page for an AWS connection, wires its Next and Cancel commands, and on
 * Next opens a connection through the collector session inside a progress modal. The secret stays
 * a SecureString in the view model and becomes plain text only when the AWSConfig is built just
 * before connecting. On success the asset adaptor and the collection type "config" go into the
 * shared state manager and the controller advances. Failures are shown in the modal.
 * SetDurationOptions separately fills a duration dropdown on a cluster selection view model.
 */
using SeltaRio.Controllers.Windows.Collectors.AWS;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using SeltaRio.Services.Windows.Base;
using DotNetPLog;
using GartaTro.AssetType.AWS.Config;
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

namespace SeltaRio.Services.Windows.Collectors.AWS
{
    public sealed class AWSConnectionService : ServiceBase<AWSConnectionController, CloudConnectionViewModel>
    {
        /// <summary>
        /// Used only to advance the wizard once a connection succeeds.
        /// </summary>
        private readonly AWSConnectionController _controller;
        /// <summary>
        /// Shared state that receives the connected asset adaptor and collection type for later
        /// use.
        /// </summary>
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public AWSConnectionService(AWSConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // Assigns the inherited view model field. The modal controller is assigned after this,
            // which causes no problem because it is first used when Next is pressed.
            _viewModel = GetViewModel();

            _progressModalController = new ProgressModalController();
        }

        public override CloudConnectionViewModel GetViewModel()
        {
            var viewModel = new CloudConnectionViewModel()
            {
                ParagraphOne = string.Format(
                    Strings.GetString(Strings.StringIndex.AwsParagraphText),
                    "https://support.gartatro.com/hc/en-us/articles/360056720474"),
                AccessKeyLabel = Strings.GetString(Strings.StringIndex.AwsAccessKeyLabel),
                AccessSecretLabel = Strings.GetString(Strings.StringIndex.AwsSecretAccessKeyLabel),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CancelText),
                NextButtonText = Strings.GetString(Strings.StringIndex.NextText),
                IsPerformanceOptionAvailable = false,
                AccessKeySecret = new SecureStringField()
                {
                    Label = Strings.GetString(Strings.StringIndex.AwsSecretAccessKeyLabel),
                    Value = new SecureString()
                }
            };

            // The local functions capture viewModel, so Next is enabled only while the live secret
            // has at least one character and the access key text is non-empty.
            bool canProceed(object x)
            {
                return viewModel.AccessKeySecret.Value.Length > 0 &&
                       !string.IsNullOrEmpty(viewModel.AccessKeyText);
            }

            void proceed(object x)
            { ConnectToTarget(viewModel); }

            // Cancel abandons the whole collector run with no output option.
            void cancel(object x)
            { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true); }

            viewModel.CancelButtonAction = new RelayCommand(x => cancel(x));
            viewModel.NextButtonAction = new RelayCommand(canProceed, proceed);

            return viewModel;
        }

        /// <summary>
        /// Produces five entries: 10 minutes, then 4, 8, 12 and 24 hours. It preselects the one
        /// whose TotalHours is 24, so SelectedDuration becomes 1.00:00:00.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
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
            options.Add(new KeyValuePair<TimeSpan, string>(
                new TimeSpan(hours: 0, minutes: 10, seconds: 0),
                string.Format(minuteToken, 10)));

            //hours
            foreach (int duration in new[] { 4, 8, 12, 24 })
            {
                // With hourToken "{0} hours", a duration of 4 yields the pair (04:00:00, "4
                // hours").
                var timeSpan = new TimeSpan(hours: duration, minutes: 0, seconds: 0);
                options.Add(new KeyValuePair<TimeSpan, string>(
                    timeSpan,
                    string.Format(hourToken, duration)));
            }
        }

        private void ConnectToTarget(CloudConnectionViewModel viewModel)
        {
            // Converts the secret to plain text before the modal opens.
            var config = GetConnectionOptions(viewModel);
            bool IsPerformanceCollection = viewModel.WithPerformanceCollection;

            // The cancellation token source is handed to the modal and its token to the connection
            // call, so cancelling in the modal can stop the connect.
            Progress<double> progress = new Progress<double>();
            var cancellationTokenSource = new CancellationTokenSource();

            _progressModalController.ShowProgress(
                    "AWS",
                    cancellationTokenSource,
                    async proc =>
                    {
                        // Relays each progress value from the connection into the modal's own
                        // reporter.
                        progress.ProgressChanged += (s, e) => { proc.Report(e); };
                        // The connector is chosen by the enum name "AWS", and the config is
                        // serialised to a JObject.
                        var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.AWS.ToString(), JObject.FromObject(config), progress, cancellationTokenSource.Token);
                        var collectionType = "config";
                        // Stored under literal keys, so code reading them must use the same
                        // strings.
                        _stateManager.Add("AssetAdaptor", assetAdaptor);
                        _stateManager.Add("CollectionType", collectionType);
                    },
                    e =>
                    {
                        // Connector exceptions carry a Title that is used as the modal heading.
                        // Any other exception is headed "Error".
                        if (e is GartaTro.AssetType.AWS.Exceptions.AWSConnectorException)
                        {
                            _progressModalController.ReportError(((GartaTro.AssetType.AWS.Exceptions.AWSConnectorException)e).Title, e.Message, e);
                        }
                        else
                        {
                            _progressModalController.ReportError("Error", e.Message, e);
                        }
                    },
                    () => _controller.GoNext(false));
        }

        private AWSConfig GetConnectionOptions(CloudConnectionViewModel viewModel)
        {
            return new AWSConfig
            {
                AccessKey = viewModel.AccessKeyText,
                AccessKeySecret = GetPasswordFromSecureString(viewModel.AccessKeySecret.Value)
            };
        }

        /// <summary>
        /// Wrapping the SecureString in a NetworkCredential with an empty user name reads its
        /// contents back as a plain string. Null input throws ArgumentNullException.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null) { throw new ArgumentNullException("str"); }

            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
