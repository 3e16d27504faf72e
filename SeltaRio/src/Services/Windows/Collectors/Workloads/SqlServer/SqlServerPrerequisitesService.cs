/*
 * The page that lists what a SQL Server collection needs (platforms, connectivity, permissions);
 * SqlServerPrerequisitesController uses it, and it fills PrerequisitesViewModel.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.Workloads.SqlServer
{
    class SqlServerPrerequisitesService
    {
        private readonly SqlServerPrerequisitesController _controller;

        public SqlServerPrerequisitesService(SqlServerPrerequisitesController controller)
        {
            _controller = controller;
        }

        public PrerequisitesViewModel GetViewModel()
        {
            return new PrerequisitesViewModel
            {
                CollectionPreReqLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_CollectionPreReqLabel),
                CollectionPreReqText = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_CollectionPreReqText),
                SupportedPlatformLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_SupportedPlatformLabel),
                SupportedPlatformText = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_SupportedPlatformText),
                ConnectivityLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_ConnectivityLabel),
                ConnectivityText = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_ConnectivityText),
                PermissionsLabel = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_PermissionsLabel),
                PermissionsText = Strings.GetString(Strings.StringIndex.WorkloadsSqlServer_PermissionsText),
                BackButtonNext = Strings.GetString(Strings.StringIndex.ButtonBack),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
                CancelButtonText = Strings.GetString(Strings.StringIndex.GENERIC_Cancel),
                BackButtonAction = new RelayCommand(x => _controller.GoBack()),
                NextButtonAction = new RelayCommand(x => _controller.GoNext()),
                CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None))
            };
        }
    }
}
