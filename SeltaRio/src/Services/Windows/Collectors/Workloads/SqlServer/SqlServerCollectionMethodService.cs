/*
 * The SQL Server collection method step; SqlServerCollectionMethodController uses it, and it fills
 * SqlServerCollectionMethodViewModel. "Configuration only" goes on to this flow's connection step
 * (the SQL_SERVER asset type). "Performance and configuration" is collected by the server flow (V2),
 * which finds the SQL Server instances of the servers it discovers: the choice is handed on through
 * WorkloadsDataContext's "IsWorkloadsCollection", which that flow's output step reads.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Workloads.SqlServer;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Models.ViewModels.CustomControls;
using SeltaRio.Services.Collectors.SyvoVel;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.Workloads.SqlServer
{
    public class SqlServerCollectionMethodService
    {
        private readonly SqlServerCollectionMethodController _controller;

        public SqlServerCollectionMethodService(SqlServerCollectionMethodController controller)
        {
            _controller = controller;
        }

        public SqlServerCollectionMethodViewModel GetViewModel()
        {
            var viewModel = new SqlServerCollectionMethodViewModel
            {
                HeaderText = "Select Collection Method",
                SyvoVelRadioButton = Strings.GetString(Strings.StringIndex.SqlServerCollectionMethodViewModel_Collection_SyvoVel),
                ConfigOnlyRadioButton = Strings.GetString(Strings.StringIndex.SqlServerCollectionMethodViewModel_Collection_Workloads),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
                InfoBannerVm = new InfoBannerViewModel { Text = Strings.GetString(Strings.StringIndex.SqlServerCollectionMethod_InfoBannerText) }
            };
            viewModel.NextButtonAction = new RelayCommand(x => GoNext(viewModel));
            viewModel.BackButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            return viewModel;
        }

        private void GoNext(SqlServerCollectionMethodViewModel viewModel)
        {
            if (viewModel.PerformanceAndConfigChecked)
            {
                WorkloadsDataContext.Upsert("IsWorkloadsCollection", true);
                AppRunner.ProceedToCollectionProcess(CollectionType.SyvoVelV2);
                return;
            }

            _controller.GoNext();
        }
    }
}
