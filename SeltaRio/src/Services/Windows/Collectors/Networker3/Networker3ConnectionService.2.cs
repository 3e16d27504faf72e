/*
 * Builds the Networker 3 connection step: a form for host, user name and password whose Next
 * command is enabled only when all three are non-empty. Next copies the form into a
 * Networker3Config and opens a progress modal that connects through the collector session with
 * that config as JSON. On completion it stores the adaptor and a "config" collection type in the
 * state manager before advancing the controller. A feature toggle chooses the opening paragraph
 * and the CanGoBack flag.
 */
namespace SeltaRio.Services.Windows.Collectors.Networker3
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.Security;
    using System.Threading;
    using DotNetPLog;
    using SeltaRio.Controllers.Modals.Workloads;
    using SeltaRio.Controllers.Windows.Collectors.Networker3;
    using SeltaRio.Models.Commands;
    using SeltaRio.Models.ViewModels.Collectors;
    using SeltaRio.Services.Collectors.State;
    using SeltaRio.Services.Windows.Base;
    using SeltaRio.Utility.Enums;
    using SeltaRio.Utility.Helper;
    using GartaTro.AssetType.Networker3.Config;
    using GartaTro.Collector.Common.Helper;
    using GartaTro.Collector.Next.Interfaces;
    using Newtonsoft.Json.Linq;

    [ExcludeFromCodeCoverage]
    public sealed class Networker3ConnectionService :
        ServiceBase<Networker3ConnectionController, ClusterSelectionViewModel>
    {
        private readonly Networker3ConnectionController _controller;

        private readonly IStateManager _stateManager;

        private readonly ProgressModalController _progressModalConnectionController;

        public Networker3ConnectionService(
            Networker3ConnectionController controller,
            IStateManager stateManager)
            : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));
            _controller = controller;
            _stateManager = stateManager;
            // GetViewModel builds a new model with new commands on every call, and the instance
            // built here is the one kept.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            // When the toggle is on, the fixed API description replaces the localized explanation
            // and CanGoBack is false. The Back command below is created in either case.
            var isDecommissionNetworkerEnabled = AppRunner.IsFeatureToggleEnabled("02_2024_53686_DPS_DECOMISSION_NETWORKER");

            var networkerApiDescription = "Networker API Collection shall be used for all Networker versions starting 19.1 till the latest version. " +
                                   "In case of Linux-based Networker, please run the collector from a windows jump box that is network-connected to the Networker Server.";

            var paragraph = isDecommissionNetworkerEnabled
                ? networkerApiDescription
                : Strings.GetString(Strings.StringIndex.BaseNetworkerVersionErrorExplanation);

            var viewModel = new ClusterSelectionViewModel
            {
                ParagraphOne = paragraph,
                AddressLabel = Strings.GetString(Strings.StringIndex.Networker3Address),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CancelCollection),
                NextButtonText = Strings.GetString(Strings.StringIndex.FindCluster),
                IsPerformanceOptionAvailable = false,
                Password = new SeltaRio.Models.Classes.SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString()
                },
                CanGoBack = !isDecommissionNetworkerEnabled
            };

            Action<Object> backExecute = (x) => _controller.GoBack();
            viewModel.BackButtonAction = new RelayCommand(backExecute);

            viewModel.CancelButtonAction = new RelayCommand(new Action<Object>((o) =>
                AppRunner.ResetCollectorProcess(Utility.Enums.CollectorRunOutputOptions.None, firstRun: true, updateProgressToCollect: true)));

            // Evaluated whenever the command state is queried. Each evaluation copies the
            // SecureString into a plain string to test it. Example: host and user filled with an
            // empty SecureString gives "", so Next stays disabled.
            Predicate<Object> nextCanExecute = (x) =>
            {
                // Reads the model captured by this lambda, not _viewModel.
                return ValidateAuthenticationInputs(viewModel.AddressText, viewModel.UsernameText, new NetworkCredential(string.Empty, viewModel.Password.Value).Password);
            };
            Action<Object> nextExecute = (x) =>
            {
                ConnectToTargetAndGatherData(viewModel);
            };
            viewModel.NextButtonAction = new RelayCommand(nextCanExecute, nextExecute);

            return viewModel;
        }

        /// <summary>
        /// True only when all three strings are neither null nor empty, so a value of only spaces
        /// still passes.
        /// </summary>
        private static bool ValidateAuthenticationInputs(string ipAddress, string username, string password)
        {
            return !string.IsNullOrEmpty(ipAddress)
                && !string.IsNullOrEmpty(username)
                && !string.IsNullOrEmpty(password);
        }

        /// <summary>
        /// initialAssetAdaptor is a local shared by the lambdas. The work lambda assigns it after
        /// the await, and the completion lambda writes it to the state manager. A new Progress and
        /// token source are created per click, and the modal is titled with the host text.
        /// </summary>
        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            Networker3Config networkerConfig = GetConnectionOptions(viewModel);
            Progress<double> initialConnectionProgress = new Progress<double>();
            CancellationTokenSource initialConnectionCancellationTokenSource = new CancellationTokenSource();
            IAssetAdaptor initialAssetAdaptor = null;

            _progressModalConnectionController.ShowProgress(
                networkerConfig.Host,
                initialConnectionCancellationTokenSource,
                async (processPercentageReport) =>
                {
                    // The handler is attached when the work starts, so only reports made after
                    // that reach the modal.
                    initialConnectionProgress.ProgressChanged += delegate (object s, double e)
                    {
                        processPercentageReport.Report(e);
                    };

                    // The collection type is passed as its enum name string, and the config as a
                    // JObject that carries the password in plain text.
                    initialAssetAdaptor = await ((IAssetTypeProvider)AppRunner.CollectorSession).MakeAssetConnection(
                                                  CollectionType.Networker_3.ToString(),
                                                  JObject.FromObject(networkerConfig),
                                                  initialConnectionProgress,
                                                  initialConnectionCancellationTokenSource.Token);
                },
               (e) =>
               {
                   _progressModalConnectionController.ReportError("Error", e.Message, e);
               },
               () =>
               {
                   // Runs after the work lambda, so it reads the adaptor the await assigned.
                   _stateManager.Add("AssetAdaptor", initialAssetAdaptor);
                   _stateManager.Add("CollectionType", "config");
                   _controller.GoNext();
               });
        }

        /// <summary>
        /// Copies the form fields into the config, converting the password out of its SecureString
        /// at this point.
        /// </summary>
        private Networker3Config GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            Networker3Config config = new Networker3Config
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
            };

            return config;
        }

        /// <summary>
        /// NetworkCredential exposes the SecureString's contents as a managed string. A null
        /// argument throws ArgumentNullException first, and an empty one yields "".
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }
            return new NetworkCredential(string.Empty, str).Password;
        }
    }
}
