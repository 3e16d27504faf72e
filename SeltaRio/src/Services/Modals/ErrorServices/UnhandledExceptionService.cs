/*
 * Builds the view model for an unhandled-exception modal with a title, a body, the OK text, a
 * prompt flag and an ignore-errors checkbox that starts false. GetViewModel keeps the model in
 * _viewModel and binds OK to close the modal through the controller. SetIgnoreErrorResponse then
 * pushes the checkbox value into the ConnectionHelper singleton, so it depends on GetViewModel
 * having run first.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Models.Classes;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using System.Net.Http;
using System.Windows;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.ErrorServices
{
    public class UnhandledExceptionService : BaseModalService
    {
        #region Variable(s)
        private UnhandledExceptionController _controller;
        private UnhandledExceptionViewModel _viewModel;
        #endregion

        #region Constructor(s)
        public UnhandledExceptionService(UnhandledExceptionController unhandledExceptionController)
        {
            _controller = unhandledExceptionController;
        }
        #endregion

        /// <summary>
        /// The model is returned as object, so callers must cast it to UnhandledExceptionViewModel
        /// to reach its members.
        /// </summary>
        public object GetViewModel(string title, string body, bool promptStopErrors)
        {
            _viewModel = new UnhandledExceptionViewModel()
            {
                Title = title,
                Body = body,
                OkButtonText = Strings.GetString(StringIndex._330_OK),
                PromptStopErrors = promptStopErrors,
                IgnoreErrors = new Field<bool>
                {
                    Value = false,
                    Label = Strings.GetString(StringIndex._730_checkbox_ignore_discovery_errors)
                }
            };

            var okAction = new Action<object>((x) =>
            {
                _controller.CloseModal();
            });
            _viewModel.OK = new RelayCommand(okAction);

            return _viewModel;
        }

        public void SetIgnoreErrorResponse()
        {
            // The checkbox is read when this is called, so whatever the user ticked before closing
            // is what gets stored.
            SingeltonBase<Helper.ConnectionHelper>.Instance.IgnoreErrors = _viewModel.IgnoreErrors.Value;
        }
    }
}
