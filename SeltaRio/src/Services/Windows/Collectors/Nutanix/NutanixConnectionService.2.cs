/*
 * Builds the Nutanix connection step: a form for address, user name and password whose Next
 * command is enabled only when all three are non-empty. Next copies the form into a NutanixConfig
 * and opens a progress modal that connects through the collector session with the config as JSON.
 * On completion it stores the adaptor and a "config" collection type, then advances the
 * controller. Failures raised as NutanixConnectionException are titled from that exception.
 * SetDurationOptions separately fills a duration dropdown on a view model it is given.
 */
namespace SeltaRio.Services.Windows.Collectors.Nutanix
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using System.Net;
    using System.Windows;
    using SeltaRio.Controllers.Windows.Collectors.Nutanix;
    using SeltaRio.Flow.Base;
    using SeltaRio.Models.Commands;
    using SeltaRio.Models.ViewModels.Collectors;
    using SeltaRio.Services.Windows.Base;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Utility.Enums;
    using SeltaRio.Utility.Helper;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Next.Interfaces;
    using DotNetPLog;
    using GartaTro.AssetType.Nutanix;
    using System.Security;
    using System.Threading;
    using SeltaRio.Controllers.Modals.Workloads;
    using Newtonsoft.Json.Linq;

    public sealed class NutanixConnectionService
        : ServiceBase<NutanixConnectionController, ClusterSelectionViewModel>
    {
        private readonly NutanixConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalController;

        public NutanixConnectionService(
            NutanixConnectionController controller,
            IStateManager stateManager)
            : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // GetViewModel builds a new model with new commands on every call, and the one built
            // here is kept.
            _viewModel = this.GetViewModel();
            _progressModalController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            ClusterSelectionViewModel viewModel = new ClusterSelectionViewModel
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.EnterNutanixAddress),
                AddressLabel = Strings.GetString(Strings.StringIndex.NutanixAddress),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CancelCollection),
                NextButtonText = Strings.GetString(Strings.StringIndex.FindCluster),
                IsPerformanceOptionAvailable = false,
                Password = new SeltaRio.Models.Classes.SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString()
                }
            };

            // Re-evaluated whenever command state is queried, converting the password to plain
            // text on each check, so an empty SecureString keeps Next disabled.
            // GetPasswordFromSecureString throws through Enforce.NotNull if Password.Value is
            // null.
            Predicate<Object> nextCanExecute = (x) =>
            {
                return !string.IsNullOrEmpty(viewModel.AddressText)
                    && !string.IsNullOrEmpty(GetPasswordFromSecureString(viewModel.Password.Value))
                    && !string.IsNullOrEmpty(viewModel.UsernameText);
            };
            Action<Object> nextExecute = (x) =>
            {
                ConnectToTarget(viewModel);
            };

            // Only Cancel and Next get commands on this form, and no Back command is assigned.
            viewModel.CancelButtonAction = new RelayCommand(new Action<Object>((o) =>
                AppRunner.ResetCollectorProcess(Utility.Enums.CollectorRunOutputOptions.None, firstRun: true, updateProgressToCollect: true)));
            viewModel.NextButtonAction = new RelayCommand(nextCanExecute, nextExecute);

            return viewModel;
        }

        /// <summary>
        /// Fills the dropdown with five entries in this order: 10 minutes, then 4, 8, 12 and 24
        /// hours. It then preselects the 24-hour key. That entry is always added, so FirstOrDefault
        /// finds it rather than returning a default pair with a zero TimeSpan.
        /// </summary>
        public void SetDurationOptions(ClusterSelectionViewModel viewModel)
        {
            var stringOption = Strings.GetString(Strings.StringIndex.PerformanceOptionsHoursView);
            var options = new List<KeyValuePair<TimeSpan, string>>();

            AddMinuteDurationToDropdown(options, stringOption);

            viewModel.DurationOptions = new ObservableCollection<KeyValuePair<TimeSpan, string>>(options);
            // Only the TimeSpan key is stored as the selection, not its label.
            viewModel.SelectedDuration = viewModel.DurationOptions.FirstOrDefault(x => x.Key.TotalHours == 24).Key;
        }

        /// <summary>
        /// Both format strings take the count as argument {0}. A placeholder beyond {0} in either
        /// string would make string.Format throw FormatException.
        /// </summary>
        private static void AddMinuteDurationToDropdown(List<KeyValuePair<TimeSpan, string>> options, string hourToken)
        {
            var minuteOption = Strings.GetString(Strings.StringIndex.PerformanceOptionsMinutesView);

            // TimeSpan(0, 10, 0) is ten minutes. It is added first, so the list runs from shortest
            // to longest.
            options.Add(new KeyValuePair<TimeSpan, string>(new TimeSpan(0, 10, 0), string.Format(minuteOption, 10)));

            foreach (var option in new[] { 4, 8, 12, 24 })
            {
                // Example: option 8 gives TimeSpan(8, 0, 0), whose TotalHours is 8, labelled with
                // hourToken formatted with 8.
                var hours = new TimeSpan(option, 0, 0);
                options.Add(new KeyValuePair<TimeSpan, string>(hours, string.Format(hourToken, option)));
            }
        }

        /// <summary>
        /// A new Progress and token source are created per click, and the modal is titled with the
        /// address text. The adaptor local is assigned by the work lambda and read by the
        /// completion lambda.
        /// </summary>
        private void ConnectToTarget(ClusterSelectionViewModel viewModel)
        {
            NutanixConfig nutanixConfig = GetConnectionOptions(viewModel);
            Progress<double> initialConnectionProgress = new Progress<double>();
            CancellationTokenSource initialConnectionCancellationTokenSource = new CancellationTokenSource();
            IAssetAdaptor initialAssetAdaptor = null;

            _progressModalController.ShowProgress(
               nutanixConfig.PrismElementIp,
               initialConnectionCancellationTokenSource,
               async (processPercentageReport) =>
               {
                   // The handler is attached when the work starts, forwarding each reported value
                   // to the modal unchanged.
                   initialConnectionProgress.ProgressChanged += delegate (object s, double e)
                   {
                       processPercentageReport.Report(e);
                   };

                   // The collection type is passed as its enum name string, and the config as a
                   // JObject that carries the password in plain text.
                   initialAssetAdaptor = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnection(
                                                 CollectionType.Nutanix.ToString(),
                                                 JObject.FromObject(nutanixConfig),
                                                 initialConnectionProgress,
                                                 initialConnectionCancellationTokenSource.Token);
               },
              (e) =>
              {
                  // A NutanixConnectionException supplies its own Title, and any other exception
                  // gets "Error". Both show e.Message and pass the exception along.
                  switch (e)
                  {
                      case NutanixConnectionException ex:
                          _progressModalController.ReportError(ex.Title, e.Message, e);
                          return;
                      default:
                          _progressModalController.ReportError("Error", e.Message, e);
                          return;
                  }
              },
              () =>
              {
                  // Runs after the work lambda, so it stores the adaptor that the await assigned.
                  _stateManager.Add("AssetAdaptor", initialAssetAdaptor);
                  _stateManager.Add("CollectionType", "config");
                  _controller.GoNext();
              });
        }

        /// <summary>
        /// Copies the form fields into the config, converting the password out of its SecureString
        /// at this point.
        /// </summary>
        private NutanixConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            var config = new NutanixConfig
            {
                PrismElementIp = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
            };

            return config;
        }

        /// <summary>
        /// Enforce.NotNull rejects a null SecureString before conversion, and an empty one yields
        /// "".
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            Enforce.NotNull(str, nameof(str));
            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
