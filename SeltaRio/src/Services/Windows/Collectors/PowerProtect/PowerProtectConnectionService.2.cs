/*
 * Drives the PowerProtect credential step: the user enters a cluster address, username and
 * password, and Next is enabled once all three are non-empty. Pressing Next builds a
 * PowerProtectConfig from the view model, converting the SecureString password to plain text, and
 * opens the asset connection behind a progress modal. The adaptor returned by the connection is
 * kept in a local variable and written to the state manager only in the final delegate, together
 * with the "config" collection type, before the wizard advances. Back and Cancel either return to
 * the previous step or reset the whole collector run.
 */
using SeltaRio.Controllers.Windows.Collectors.PowerProtect;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.Windows.Collectors.PowerProtect;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Attributes;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net;
using System.Security;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Utility.Enums;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Common.Helper;
using DotNetPLog;
using GartaTro.AssetType.PowerProtect.Config;
using System.Threading;
using IAssetAdaptor = GartaTro.Collector.Next.Interfaces.IAssetAdaptor;
using IAssetTypeProvider = GartaTro.Collector.Next.Interfaces.IAssetTypeProvider;

namespace SeltaRio.Services.Windows.Collectors.PowerProtect
{
    [Dependency(typeof(IPowerProtectConnectionService))]
    public sealed class PowerProtectConnectionService : ServiceBase<PowerProtectConnectionController, ClusterSelectionViewModel>
    {
        #region Fields

        private readonly PowerProtectConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalConnectionController;

        #endregion

        #region Constructor

        public PowerProtectConnectionService(PowerProtectConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            // _controller is assigned first; the back command's lambda reads it only when clicked,
            // but keeping this order avoids depending on that.
            _viewModel = GetViewModel();
            // Assigned after the view model, which is safe because the modal is used only by the
            // next command.
            _progressModalConnectionController = new ProgressModalController();
        }
        #endregion

        #region Methods

        #region Concrete Implementation
        /// <summary>
        /// Builds a new view model on each call, and its commands close over that instance.
        /// </summary>
        public override ClusterSelectionViewModel GetViewModel()
        {
            // Create a new instance of the ViewModel
            var viewModel = new ClusterSelectionViewModel
            {
                // Set text for UI elements
                ParagraphOne = Strings.GetString(Strings.StringIndex.EnterPowerProtectAuthenticationParagraphOne),
                AddressLabel = Strings.GetString(Strings.StringIndex.ClusterAddress),
                UsernameLabel = Strings.GetString(Strings.StringIndex.Username),
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.Password),
                    Value = new SecureString()
                },
                IsPerformanceOptionAvailable = false,
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next)
            };

            // Define the action to take when the back button is clicked
            Action<object> backButtonAction = _ => { _controller.GoBack(); };

            // Set the action for the back button
            viewModel.BackButtonAction = new RelayCommand(backButtonAction);

            // Define the action to take when the cancel button is clicked
            viewModel.CancelButtonAction = new RelayCommand(_ => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });

            // Set the action and validation for the next button
            viewModel.NextButtonAction = new RelayCommand(_ => ValidateAuthenticationInputs(viewModel.AddressText, viewModel.UsernameText,
                                         new NetworkCredential(string.Empty, viewModel.Password.Value).Password), _ =>
            {
                ConnectToTargetAndGatherData(viewModel);
            });

            // Return the ViewModel
            return viewModel;
        }
        #endregion
        /// <summary>
        /// Validates the input fields for IP address, username, and password
        /// to ensure they are not null or empty.
        /// </summary>
        /// <param name="ipAddress">The IP address entered by the user.</param>
        /// <param name="username">The username entered by the user.</param>
        /// <param name="password">The password entered by the user.</param>
        /// <returns>True if all inputs are valid; otherwise, false.</returns>
        private static bool ValidateAuthenticationInputs(string ipAddress, string username, string password)
        {
            // Whitespace counts as a value here; an address of " " passes validation.
            return !string.IsNullOrEmpty(ipAddress) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
        }
        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            var connectionOptions = GetConnectionOptions(viewModel);
            var progress = new Progress<double>();
            var cancelTokenSource = new CancellationTokenSource();
            // Captured by the work delegate and read by the final delegate, so the adaptor
            // survives between the two lambdas.
            IAssetAdaptor target = null;
            _progressModalConnectionController.ShowProgress(connectionOptions.Host, cancelTokenSource, async (proc) =>
                {
                    // Forwards the session's progress values to the modal's reporter.
                    progress.ProgressChanged += (s, e) => { proc.Report(e); };

                    // The config is serialized to a JObject; the token source shared with the
                    // modal allows cancelling from it.
                    var response = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.PowerProtect.ToString(), JObject.FromObject(connectionOptions), progress, cancelTokenSource.Token);
                    target = response;
                },
                exception: (e) =>
                {
                    // Failures are shown in the modal and the wizard does not advance.
                    _progressModalConnectionController.ReportError("Error", e.Message, e);
                }, () =>
                {
                    // Stored only here, in the final delegate, unlike the Oracle step which stores
                    // inside the work delegate.
                    _stateManager.Add("AssetAdaptor", target);
                    _stateManager.Add(nameof(CollectionType), CollectionType.Config.ToString().ToLower());
                    _controller.GoNext();
                }
            );
        }

        /// <summary>
        /// Builds a new config per attempt, so nothing carries over between Next presses.
        /// </summary>
        private PowerProtectConfig GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            var options = new PowerProtectConfig
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText
            };

            return options;
        }

        private string GetPasswordFromSecureString(SecureString str)
        {
            // Throws rather than returning an empty password; the view model always starts with a
            // non-null SecureString, so this guards later replacement.
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            // NetworkCredential exposes the SecureString contents as a plain string; the username
            // argument is unused.
            var returnvalue = new NetworkCredential(string.Empty, str).Password;
            return returnvalue;
        }

        #endregion
    }
}
