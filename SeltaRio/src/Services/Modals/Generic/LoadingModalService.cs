/*
 * Builds a fresh loading-modal view model on every call, with a fixed title and one Cancel button
 * whose command closes the modal through the controller.
 */
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Modals.Generic
{
    public class LoadingModalService : BaseModalService<LoadingModalController, LoadingModalViewModel>
    {
        public LoadingModalService(LoadingModalController controller)
        {
            _controller = controller;
        }

        public LoadingModalViewModel GetViewModel()
        {
            _viewModel = new LoadingModalViewModel();
            _viewModel.Title = "Invalid State";
            _viewModel.Button = new ButtonObject();
            // Unlike the Text property used by the other modal services here, this label is
            // written through UpdatableText.Value.
            _viewModel.Button.UpdatableText.Value = "Cancel";
            _viewModel.Button.SetCommand(x => _controller.CloseModal());

            return _viewModel;
        }
    }
}
