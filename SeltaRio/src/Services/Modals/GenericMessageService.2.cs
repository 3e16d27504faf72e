/*
 * Builds the view model for a simple message modal from a caller-supplied type, title and body,
 * and adds a single localized OK button whose command closes the modal through the controller
 * given to the constructor.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals
{
    public class GenericMessageService : BaseModalService<GenericMessageController, GenericMessageViewModel>
    {
        public GenericMessageService(GenericMessageController controller)
        {
            _controller = controller;
        }

        public GenericMessageViewModel GetViewModel(MessageType type, string title, string body)
        {
            GenericMessageViewModel viewModel = new GenericMessageViewModel
            {
                Title = title,
                Body = body,
                Type = type,
            };
            ButtonObject okButton = new ButtonObject()
            {
                Text = Strings.GetString(Constants.Ok),
            };
            okButton.SetCommand(delegate
            {
                _controller.CloseModal();
            });
            viewModel.OkButton = okButton;
            // Each call builds a new model and replaces the one held in the inherited _viewModel
            // field.
            this._viewModel = viewModel;
            return viewModel;
        }
    }
}
