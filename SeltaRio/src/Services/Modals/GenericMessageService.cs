/*
 * Builds the view model for a message dialog from a message type, a title and a body. It adds a
 * single localized OK button whose command closes the dialog through the controller.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using System;

namespace SeltaRio.Services.Modals
{
    public class GenericMessageService : BaseModalService<GenericMessageController, GenericMessageViewModel>
    {

        public GenericMessageService(GenericMessageController controller)
        {
            this._controller = controller;
        }

        /// <summary>
        /// Every call creates a new view model and replaces the stored one. The OK command uses the
        /// controller set in the constructor, not anything on the view model.
        /// </summary>
        public GenericMessageViewModel GetViewModel(MessageType type, string title, string body)
        {
            var viewModel = new GenericMessageViewModel()
            {
                Title = title,
                Body = body,
                Type = type
            };

            var okButtonObject = new ButtonObject();
            okButtonObject.Text = DotNetPLog.Strings.GetString(Strings.StringIndex.OK);
            okButtonObject.SetCommand(x => {
                _controller.CloseModal();
            });

            viewModel.OkButton = okButtonObject;

            _viewModel = viewModel;

            return viewModel;
        }
    }
}
