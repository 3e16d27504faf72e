/*
 * Backs the modal shown while a connection to a target is in progress. GetViewModel builds a
 * loading view model with localized cancel and connecting texts and wires its cancel button to
 * Cancel. It stores the model in the inherited _viewModel field, so GetViewModel must run before
 * the button can act.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToArrayController;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using ConnectToArrayViewModel = SeltaRio.Models.ViewModels.Modals.GenericLoadingViewModel;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Services.Modals.ConnectToArrayServices
{
    public sealed class ConnectToArrayService : ConnectionServiceBase<ConnectToArrayController, ConnectToArrayViewModel>
    {
        public ConnectToArrayService(ConnectToArrayController controller) : base(controller)
        {

        }

        public ConnectToArrayViewModel GetViewModel()
        {
            var viewModel = new ConnectToArrayViewModel()
            {

                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                ConnectingText = Strings.GetString(Strings.StringIndex.CONNECTINGTOMESSAGE)

            };

            viewModel.CancelButtonAction = new RelayCommand((x) => Cancel());



            _viewModel = viewModel;

            return viewModel;
        }

        public void Cancel()
        {
            // The target manager is told to stop connecting to the inherited _target before the
            // modal closes.
            _targetManager.CancelTargetConnection(_target);

            _controller.CloseModal();
        }
    }
}
