/*
 * Runs the project-name step of the newer collector flows (BaseController's shared tail). The
 * name is bound to the text box; Next stores it under "ProjectName", which the save-kit and
 * upload steps read, and moves on. Cancel resets the wizard.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors.Common
{
    public class BoundProjectNameService : IService<BoundProjectNameViewModel>
    {
        private readonly ProjectNameController _controller;
        private readonly IStateManager _stateManager;
        private readonly BoundProjectNameViewModel _viewModel;

        public BoundProjectNameService(ProjectNameController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
            _viewModel = new BoundProjectNameViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.ProjectNameHeader),
                HintText = Strings.GetString(Strings.StringIndex.ProjectNameHint),
                BackButtonText = Strings.GetString(Strings.StringIndex.ButtonBack),
                NextButtonText = Strings.GetString(Strings.StringIndex.ButtonNext),
                CancelButtonText = Strings.GetString(Strings.StringIndex.GENERIC_Cancel)
            };
        }

        public BoundProjectNameViewModel GetViewModel()
        {
            _viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            _viewModel.NextButtonAction = new RelayCommand(x => !string.IsNullOrWhiteSpace(_viewModel.ProjectName), x => GoNext());
            _viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            return _viewModel;
        }

        private void GoNext()
        {
            _stateManager.Add("ProjectName", _viewModel.ProjectName.Trim());
            _controller.GoNext();
        }
    }
}
