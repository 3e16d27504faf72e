/*
 * The SQL Server connection step; SqlServerConnectionController uses it, and it fills
 * SqlServerConnectionViewModel. Next tests the connection (SQL Server or Windows authentication),
 * then opens the SQL_SERVER asset type through the collection session and stores it for the shared
 * steps with the "config" gather type.
 */
using System;
using System.Net;
using System.Threading;
using DotNetPLog;
using Newtonsoft.Json.Linq;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.SqlServer;
using GartaTro.AssetType.SqlServer.Interfaces;

namespace SeltaRio.Services.Windows.Collectors.Workloads.SqlServer
{
    public class SqlServerConnectionService
    {
        private readonly SqlServerConnectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly IConnectionTester _connectionTester;
        private readonly ProgressModalController _progressModalController = new ProgressModalController();

        public SqlServerConnectionService(SqlServerConnectionController controller, IStateManager stateManager, IConnectionTester connectionTester)
        {
            _controller = controller;
            _stateManager = stateManager;
            _connectionTester = connectionTester;
        }

        public SqlServerConnectionViewModel GetViewModel()
        {
            var viewModel = new SqlServerConnectionViewModel
            {
                CollectionType = CollectionType.SqlServer,
                ParagraphOne = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_ParagraphOne),
                AuthenticationTypeLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_AuthenticationTypeLabel),
                SqlServerAuthenticationLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_SQLAuthenticationLabel),
                WindowsAuthenticationLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_WindowsAuthenticationLabel),
                UsernameLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_UsernameLabel),
                PasswordLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_PasswordLabel),
                ServerNameLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_ServerNameLabel),
                ServerNamePlaceholder = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_ServerNamePlaceholder),
                BackButtonNext = Strings.GetString(Strings.StringIndex.ButtonBack),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
                CancelButtonText = Strings.GetString(Strings.StringIndex.GENERIC_Cancel)
            };
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            viewModel.NextButtonAction = new RelayCommand(x => viewModel.IsNextButtonEnabled, x => ConnectToTarget(viewModel));
            return viewModel;
        }

        private void ConnectToTarget(SqlServerConnectionViewModel viewModel)
        {
            var options = new WorkloadsSqlConnectionOptions
            {
                SqlServerConnectionOptions = new SqlServerConnectionOptions
                {
                    DataSource = viewModel.ServerName,
                    UseSqlAuthentication = viewModel.UseSqlServerAuthentication,
                    Username = viewModel.UseSqlServerAuthentication ? viewModel.Username : null,
                    Password = viewModel.UseSqlServerAuthentication ? new NetworkCredential(string.Empty, viewModel.Password.Value).Password : null
                }
            };

            var cancellationTokenSource = new CancellationTokenSource();
            _progressModalController.ShowProgress(
                viewModel.ServerName,
                cancellationTokenSource,
                async progress =>
                {
                    await _connectionTester.TestSqlConnection(options.SqlServerConnectionOptions, progress, cancellationTokenSource.Token);
                    var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnection("SQL_SERVER", JObject.FromObject(options), progress, cancellationTokenSource.Token);
                    _stateManager.Add("AssetAdaptor", assetAdaptor);
                    _stateManager.Add("CollectionType", "config");
                },
                e => _progressModalController.ReportError(Strings.GetString(Strings.StringIndex.ErrorDuringRunning), e.Message, e),
                () => _controller.GoNext());
        }
    }
}
