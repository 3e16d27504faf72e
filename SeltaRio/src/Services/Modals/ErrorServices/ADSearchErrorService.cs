/*
 * Turns a caller's title and body into an error dialog view model. The OK command's lambda
 * captures the controller given to the constructor, so pressing OK reaches that controller's
 * CloseModal and records no answer anywhere.
 */
using DotNetPLog;
using SeltaRio.Controllers.ErrorControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using System.Windows;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.ErrorServices
{
    /// <summary>
    /// Shows a search error with caller-supplied texts and a single OK that only closes.
    /// </summary>
    public class ADSearchErrorService : BaseModalService
    {
        #region Variable(s)
        private ADSearchErrorController _controller;
        #endregion

        #region Constructor(s)
        public ADSearchErrorService(ADSearchErrorController controller)
        {
            _controller = controller;
        }
        #endregion

        /// <summary>
        /// Each call builds a new view model. Title and body are assigned exactly as passed, so
        /// null or empty values reach the dialog unchanged. Only the button label is looked up in
        /// the string table.
        /// </summary>
        public ADSearchErrorViewModel GetViewModel(string title, string body)
        {
            ADSearchErrorViewModel viewModel = new ADSearchErrorViewModel()
            {
                Title = title,
                Body = body,
                OkButtonText = Strings.GetString(StringIndex._330_OK)
            };

            // The command parameter x is ignored; the action depends only on the captured
            // _controller.
            var okAction = new Action<object>((x) =>
            {
                _controller.CloseModal();
            });
            viewModel.OK = new RelayCommand(okAction);

            return viewModel;
        }
    }
} 
