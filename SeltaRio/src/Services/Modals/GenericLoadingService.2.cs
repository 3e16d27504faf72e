/*
 * Builds the view model for a connecting modal with localized cancel and connecting texts. Its
 * cancel button runs Cancel, which cancels the pending connection to the target and then closes
 * the modal. The target manager, target and controller it uses are fields inherited from the base
 * class.
 */
using System;
using DotNetPLog;
using SeltaRio.Controllers.Modals;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals;

namespace SeltaRio.Services.Modals
{

    public class GenericLoadingService : ConnectionServiceBase<GenericLoadingController, GenericLoadingViewModel>
    {
        public GenericLoadingService(GenericLoadingController controller) : base(controller)
        {
        }
        public GenericLoadingViewModel GetViewModel()
        {
            GenericLoadingViewModel viewModel = new GenericLoadingViewModel();
            viewModel.CancelButtonText = Strings.GetString(Constants.CancelStringId);
            viewModel.ConnectingText = Strings.GetString(Constants.ConnectingStringId);
            Action<object> action = delegate
            {
                Cancel();
            };
            viewModel.CancelButtonAction = new RelayCommand(action);
            // Kept in the inherited _viewModel field as well as returned.
            this._viewModel = viewModel;
            return viewModel;
        }

        public void Cancel()
        {
            _targetManager.CancelTargetConnection(_target);
            _controller.CloseModal();
        }

    }
}
