/*
 * Runs the NetBackup2 connection page. It builds a form for host, username and password, enables
 * Next only when all three are filled in, and on Next opens a connection while a progress modal is
 * shown. ConnectToTargetAndGatherData builds a NetBackup2Config, converts it to a JObject and
 * passes it to AppRunner.CollectorSession.MakeAssetConnection inside the modal. Errors go to the
 * modal's error report; on success the adaptor is stored in the state manager and the controller
 * advances.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Security;
using System.Threading;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.NetBackup2;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.NetBackup2.Config;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace SeltaRio.Services.Windows.Collectors.NetBackup2
{
    [ExcludeFromCodeCoverage]
    public sealed class NetBackup2ConnectionService : ServiceBase<NetBackup2ConnectionController, ClusterSelectionViewModel>
    {
        private readonly NetBackup2ConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ProgressModalController _progressModalConnectionController;

        public NetBackup2ConnectionService(NetBackup2ConnectionController controller, IStateManager stateManager) 
            : base(controller)
        {
            // Null arguments are rejected through Enforce.NotNull before any state is built.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // The view model is built before the progress controller is assigned. This is fine,
            // because its lambdas touch that controller only when Next is pressed.
            _viewModel = GetViewModel();
            _progressModalConnectionController = new ProgressModalController();
        }

        public override ClusterSelectionViewModel GetViewModel()
        {
            var viewModel = new ClusterSelectionViewModel()
            {
                ParagraphOne = Strings.GetString(Strings.StringIndex.NetBackup2ConnectionServiceZero),
                AddressLabel = Strings.GetString(Strings.StringIndex.NetBackup2ConnectionServiceAddressLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.CommonUsernameLabel),
                CancelButtonText = Strings.GetString(Strings.StringIndex.Cancel),
                NextButtonText = Strings.GetString(Strings.StringIndex.Next),
                IsPerformanceOptionAvailable = false, 
                Password = new SecureStringField
                {
                    Label = Strings.GetString(Strings.StringIndex.CommonPasswordLabel),
                    Value = new SecureString()
                },
                CanGoBack = true
            };

            var goBack = new Action<object>((x) => { _controller.GoBack(); });
            viewModel.BackButtonAction = new RelayCommand(goBack);
            viewModel.CancelButtonAction = new RelayCommand(o => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });
            // Each time the command checks whether it can run, the SecureString is copied to a
            // plain string, only to test that it is not empty.
            var enableConnectButton = new Predicate<object>(x => ValidateAuthenticationInputs(viewModel.AddressText, viewModel.UsernameText, new NetworkCredential(string.Empty, viewModel.Password.Value).Password));
            viewModel.NextButtonAction = new RelayCommand(enableConnectButton, _ => ConnectToTargetAndGatherData(viewModel));

            return viewModel;
        }

        private static bool ValidateAuthenticationInputs(string ipAddress, string username, string password)
        {
            // Only null or empty counts as missing, so a value of spaces enables Next.
            return !String.IsNullOrEmpty(ipAddress) && !String.IsNullOrEmpty(username) && !String.IsNullOrEmpty(password);
        }
        private void ConnectToTargetAndGatherData(ClusterSelectionViewModel viewModel)
        {
            var config = GetConnectionOptions(viewModel);

            // Progress events are relayed to the modal's reporter through the ProgressChanged
            // handler added inside the async callback.
            var progress = new Progress<double>();
            var cts = new CancellationTokenSource();
            // This variable is assigned inside the async callback and read by the success
            // callback, which is how the adaptor reaches the state manager.
            IAssetAdaptor assetAdapter = null;

            _progressModalConnectionController.ShowProgress(config.Host, cts, async proc =>
                {
                    progress.ProgressChanged += (s, e) => proc.Report(e);
                    
                    // The enum name of NetBackup_2 is the collection type key. The same cts given
                    // to the modal is passed here, so cancelling in the modal reaches the
                    // connection call.
                    assetAdapter = await AppRunner.CollectorSession.MakeAssetConnection(CollectionType.NetBackup_2.ToString(), JObject.FromObject(config), progress, cts.Token);


            }, (e) => _progressModalConnectionController.ReportError("Error", e.Message, e), 
                () =>
                {
                    _stateManager.Add(@"AssetAdaptor", assetAdapter);
                    _stateManager.Add(@"CollectionType", @"config");
                    _controller.GoNext();
                });
        }

        private NetBackup2Config GetConnectionOptions(ClusterSelectionViewModel viewModel)
        {
            // The password leaves the SecureString here and is held as a plain string in the
            // config.
            return new NetBackup2Config()
            {
                Host = viewModel.AddressText,
                Password = GetPasswordFromSecureString(viewModel.Password.Value),
                Username = viewModel.UsernameText,
            };
        }

        private string GetPasswordFromSecureString(SecureString str)
        {
            // A null SecureString throws ArgumentNullException. GetViewModel always assigns a new
            // SecureString, so this happens only if Value is replaced with null.
            if (str != null)
            {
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
