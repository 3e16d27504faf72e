using DotNetPLog;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Common.Helper;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Cohesity;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Security;
using System.Threading;
using System.Windows;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.Cohesity
{
    /// <summary>
    /// Service for managing Cohesity cluster connection windows and authentication.
    /// This service handles user authentication to Cohesity clusters and establishes
    /// the connection for subsequent data collection operations.
    /// </summary>
    public sealed class CohesityConnectionService : ServiceBase<CohesityConnectionController, ClusterSelectionViewModel>
    {
        #region [Globale Resources]

        /// Controls the workflow before and after this service runs
        private readonly CohesityConnectionController _controller;

        /// Manages state at the collector level while this service and controller runs
        private readonly IStateManager _stateManager;

        /// Controls progress modal that is used to show connection status and loading animation
        private readonly ProgressModalController _progressModalConnectionController;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CohesityConnectionService"/> class.
        /// </summary>
        /// <param name="controller">The Cohesity connection controller that manages the authentication workflow</param>
        /// <param name="stateManager">The state manager for maintaining authentication state during connection</param>
        /// <exception cref="ArgumentNullException">Thrown when controller or stateManager is null</exception>
        public CohesityConnectionService(CohesityConnectionController controller, IStateManager stateManager)
            : base(controller)
        {
            // Both dependencies are checked before anything is stored, so a null argument fails
            // here and not later on first use.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // The view model is built in the constructor, so the controller and state manager must
            // be assigned first because its commands capture them.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        #region [Main Window]

        /// <summary>
        /// Creates and configures the view model for the Cohesity connection window.
        /// Sets up all text labels and the password field,
        /// and establishes command actions for navigation and actions.
        /// </summary>
        /// <returns>Configured ClusterSelectionViewModel with all Cohesity-specific settings</returns>
        public override ClusterSelectionViewModel GetViewModel()
        {
            // The domain field is shown only for this platform and defaults to "LOCAL"; the user
            // can change it.
            var viewModel = new ClusterSelectionViewModel
            {
                DomainVisibility = Visibility.Visible,
                ParagraphOne = Strings.GetString(StringIndex.Workload_AuthEnterCredentials),
                AddressLabel = Strings.GetString(StringIndex.Workload_AuthClusterHost),
                DomainLabel = Strings.GetString(StringIndex.Workload_AuthDomain),
                UsernameLabel = Strings.GetString(StringIndex.Workload_AuthCredential),
                CancelButtonText = Strings.GetString(StringIndex.Button_Cancel),
                NextButtonText = Strings.GetString(StringIndex.Button_NextButton),
                IsPerformanceOptionAvailable = false,
                DomainText = "LOCAL",
                Password = new SecureStringField
                {
                    Label = Strings.GetString(StringIndex.Workload_AuthPassword),
                    Value = new SecureString()
                },
            };

            RelayCommand backButtonAction = new(_ => _controller.GoBack());

            viewModel.BackButtonAction = backButtonAction;
            viewModel.CancelButtonAction = new RelayCommand(_ => AppRunner.ResetCollectorProcess());

            // The CanExecute check converts the password to plain text on every evaluation so it
            // can test that it is not empty; the text itself is not kept.
            viewModel.NextButtonAction = new RelayCommand
            (
                _ => ValidateAuthenticationInputs(viewModel.AddressText, viewModel.UsernameText,
                    new NetworkCredential(string.Empty, viewModel.Password.Value).Password),
                _ =>
                {
                    ConnectToTargetAndGatherData(viewModel);
                }
            );
            return viewModel;
        }

        /// <summary>
        /// Validates that all required authentication fields contain values.
        /// </summary>
        /// <param name="ipAddress">Cohesity server IP address value</param>
        /// <param name="username">Username value for authentication</param>
        /// <param name="password">Password value for authentication</param>
        /// <returns>True if all fields are filled, false if any are empty</returns>
        private static bool ValidateAuthenticationInputs(string ipAddress, string username, string password)
        {
            return !string.IsNullOrEmpty(ipAddress) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
        }

        #endregion

        #region [Action]

        /// <summary>
        /// Attempts to connect to the target asset and gather data.
        /// If successful, saves the state and proceeds to the next step.
        /// If there's an error, displays an error message to the user.
        /// </summary>
        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            // Make configuration for connection
            Config connectionOptions = GetConnectionOptions(viewModel);

            // Progress<T> raises its events on the context it was created on, here the UI thread,
            // which lets the modal's reporter be updated safely.
            var progress = new Progress<double>();

            // Start Cancel Token
            var cancelTokenSource = new CancellationTokenSource();

            // The adaptor is assigned inside the async work and read in the success callback,
            // which relies on that callback running only after the work completes.
            GartaTro.Collector.Next.Interfaces.IAssetAdaptor adaptor = null;

            _progressModalConnectionController.ShowProgress(
                connectionOptions.ClusterIp, 
                cancelTokenSource,
                async proc =>
            {
                // Connection progress is forwarded into the modal's own reporter, so the bar
                // follows MakeAssetConnection.
                progress.ProgressChanged += (s,e) => proc.Report(e);
                adaptor = await AppRunner.CollectorSession.MakeAssetConnection(
                    CollectionType.Cohesity.ToString(), 
                    JObject.FromObject(connectionOptions), 
                    progress, 
                    cancelTokenSource.Token);
            }, 
                e => _progressModalConnectionController.ReportError("Error", e.Message, e),
                () =>
                {
                    // Later steps read the connection under these keys; the WelleVex and Rubrik
                    // steps write the same ones.
                    _stateManager.Add("AssetAdaptor", adaptor);
                    _stateManager.Add("CollectionType", "config");

                    _controller.GoNext();
                });
        }

        /// <summary>
        /// Constructs connection configuration from user input in the Cohesity cluster selection forms.
        /// </summary>
        /// <param name="viewModel">ViewModel containing the user's Cohesity connection inputs</param>
        /// <returns>Complete Cohesity connection configuration ready for API connection setup</returns>
        private Config GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // The password leaves the SecureString here as a plain string inside the config, which
            // is then serialized to JSON for the connection.
            var connectionOptions = new Config
            {
                ClusterIp = viewModel.AddressText,
                Domain = viewModel.DomainText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
            };
            return connectionOptions;
        }

        /// <summary>
        /// Converts a SecureString to plain text string for connection configuration.
        /// </summary>
        /// <param name="str">SecureString (password) containing the password</param>
        /// <returns>Plain text password string</returns>
        /// <exception cref="ArgumentNullException">Thrown when str is null</exception>
        private string GetPasswordFromSecureString(SecureString str)
        {
            // A null SecureString throws instead of returning an empty password.
            if (str != null)
                return new NetworkCredential(string.Empty, str).Password;
            throw new ArgumentNullException(nameof(str));
        }

        #endregion
    }
}
