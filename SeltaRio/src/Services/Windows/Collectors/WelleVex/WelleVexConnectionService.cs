/*
 * Builds the WelleVex connection screen and opens the asset connection when Next is pressed. The
 * view model's text and password fields gate the Next command. Pressing Next shows the shared
 * progress modal, whose work callback builds a config from those fields and awaits
 * MakeAssetConnection with the modal's reporter and token. A failure is passed to ReportError. On
 * success the adaptor is stored in the state manager before the controller moves to the next
 * screen.
 */
using System;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.WelleVex.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Security;
using System.Threading;

namespace SeltaRio.Services.Windows.Collectors.WelleVex
{
    /// <summary>
    /// Connection screen for WelleVex. It connects over SSH with the given host and credentials
    /// and shows progress in a modal.
    /// </summary>
    public sealed class WelleVexConnectionService : ServiceBase<WelleVexConnectionController, ClusterSelectionViewModel>
    {
        private readonly WelleVexConnectionController _controller;
        private readonly IStateManager _stateManager;
        /// <summary>
        /// One modal controller is created per service and reused on every press of Next.
        /// </summary>
        private readonly ProgressModalController _progressModalConnectionController;

        public WelleVexConnectionService(WelleVexConnectionController controller, IStateManager stateManager) : base(controller)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // GetViewModel runs before the modal controller is assigned. This is fine because the
            // command lambdas capture this and read the field only when a button is pressed, by
            // which time it is set.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.WelleVexZero),
                AddressLabel = Strings.GetString(Strings.StringIndex.WelleVexSystemAddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.CommonUsernameLabel),
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.CommonPasswordLabel),
                    Value = new SecureString()
                },
                IsPerformanceOptionAvailable = false,
                CanGoBack = true,
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                CancelButtonAction = new RelayCommand(o => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); }),
                BackButtonAction = new RelayCommand(o => { _controller.GoBack(); })
            };

            // Next stays disabled until address, user name and password are all non-empty.
            var enableConnectButton = new Predicate<object>(x => ValidateAuthenticationInputs(viewModel.AddressText, viewModel.UsernameText, new NetworkCredential(string.Empty, viewModel.Password.Value).Password));
            // The execute delegate ignores its parameter o and acts on the captured viewModel, so
            // the command parameter has no effect.
            viewModel.NextButtonAction = new RelayCommand(enableConnectButton, o => ConnectToTargetAndGatherData(viewModel));

            return viewModel;
        }

        private static bool ValidateAuthenticationInputs(string ipAddress, string username, string password)
        {
            // Only null and "" are rejected, so whitespace passes; an address of " " with any user
            // name and password enables Next.
            return !String.IsNullOrEmpty(ipAddress) && !String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password);
        }

        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            // Declared outside both callbacks so the work callback can write it and the success
            // callback can read it. It stays null if MakeAssetConnection never returns.
            IAssetAdaptor assetAdapter = null;

            // The token goes to MakeAssetConnection, and the source goes to the modal, so both
            // share one cancellation source.
            var cts = new CancellationTokenSource();

            // The config is built inside the work callback, so it uses the field values as they
            // are when Next is pressed.
            _progressModalConnectionController.ShowProgress(viewModel.AddressText, cts, async proc =>
                {
                    // DataSource is fixed to SSH; only host, user name and password come from the
                    // screen.
                    var config = new WelleVexConfig
                    {
                        DataSource = WelleVexDataSource.SSH,
                        Host = viewModel.AddressText,
                        Username = viewModel.UsernameText,
                        Password = GetPasswordFromSecureString(viewModel.Password.Value)
                    };

                    // The modal's reporter is passed straight through as the progress sink, so no
                    // forwarding is needed.
                    assetAdapter = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.WelleVex.ToString(), JObject.FromObject(config), proc, cts.Token);


                }, (e) => _progressModalConnectionController.ReportError("Error", e.Message, e), () =>
                {
                    // Later screens read the "AssetAdaptor" key, so it must be stored before
                    // moving next.
                    _stateManager.Add(@"AssetAdaptor", assetAdapter);
                    _stateManager.Add(@"CollectionType", @"config");
                    // GoNext runs only after both state entries are added, so the next screen can
                    // find the adaptor.
                    _controller.GoNext();
                });
        }

        /// <summary>
        /// A null SecureString throws ArgumentNullException; otherwise the plain text is returned
        /// for the config.
        /// </summary>
        private string GetPasswordFromSecureString(SecureString str)
        {
            if (str != null)
            {
                // The empty user name is not used; the credential only unwraps the SecureString
                // into plain text.
                var credential = new NetworkCredential(string.Empty, str);
                return credential.Password;
            }
            else
            {
                throw new ArgumentNullException(nameof(str));
            }
        }
    }
}
