/*
 * Builds the view model for a generic error modal with a title, a body, an OK button and an
 * "ignore errors" checkbox that starts unchecked. GetViewModel stores the model in the inherited
 * _viewModel field and binds OK to the controller's CloseModal. SetIgnoreErrorResponse later
 * copies the checkbox value into the shared ConnectionHelper singleton. That method reads
 * _viewModel, so it needs GetViewModel to have run first.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using System.Windows;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.ErrorServices
{
    public class GenericErrorService : BaseModalService<GenericErrorController, GenericErrorViewModel>
    {
        #region Constructor(s)
        public GenericErrorService(GenericErrorController controller)
        {
            _controller = controller;
        }
        #endregion

        public GenericErrorViewModel GetViewModel(string title, string body, bool promptStopErrors)
        {
            _viewModel = new GenericErrorViewModel()
            {
                Title = title,
                Body = body,
                OkButton = new Models.ViewModels.Modals.ErrorViewModels.ButtonObject()
                {
                    Text = Strings.GetString(StringIndex._330_OK)
                },
                PromptStopErrors = promptStopErrors,
                IgnoreErrors = new Field<bool>
                {
                    Value = false,
                    Label = Strings.GetString(StringIndex._730_checkbox_ignore_discovery_errors)
                }
            };

            // The lambda ignores its parameter, and closing does not record the checkbox, so the
            // caller must still call SetIgnoreErrorResponse.
            var okAction = new Action<object>((x) =>
            {
                _controller.CloseModal();
            });
            _viewModel.OkButton.Command = new RelayCommand(okAction);

            return _viewModel;
        }

        public void SetIgnoreErrorResponse()
        {
            SingeltonBase<Helper.ConnectionHelper>.Instance.IgnoreErrors = _viewModel.IgnoreErrors.Value;
        }
    }
}
