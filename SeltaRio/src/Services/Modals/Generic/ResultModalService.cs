/*
 * Prepares a result modal that reports success and offers to open a produced file or to close. The
 * view model is created once in the constructor and updated on each GetViewModel call, so repeated
 * calls overwrite its texts and commands. OpenFile starts the file when it exists and shows an
 * error through AppRunner when the file is missing or fails to start. It closes the modal in every
 * case.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Services.Modals.Base;

namespace SeltaRio.Services.Modals.Generic
{
    [ExcludeFromCodeCoverage]
    public class ResultModalService : BaseModalService<ResultModalController, ResultModalViewModel>
    {
        public ResultModalService(ResultModalController controller)
        {
            _controller = controller;
            _viewModel = new ResultModalViewModel();
        }

        public ResultModalViewModel GetViewModel(ResultModalModel model)
        {
            _viewModel.IsSuccess = true;
            _viewModel.Title = Strings.GetString(Strings.StringIndex.ResultModal_Title);
            _viewModel.OpenExcelButton.Text = Strings.GetString(Strings.StringIndex.ResultModalBtn_OpenFile);
            // The lambda captures model, so model.FilePath is read when the button is clicked, not
            // when the view model is built.
            _viewModel.OpenExcelButton.SetCommand(x => OpenFile(model.FilePath));

            _viewModel.CloseButton.Text = Strings.GetString(Strings.StringIndex.Close);
            _viewModel.CloseButton.SetCommand(x =>  _controller.CloseModal());

            return _viewModel;
        }

        #region helpers

        public void OpenFile(string path)
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                try
                {
                    System.Diagnostics.Process.Start(path);
                }
                catch (System.Exception ex)
                {
                    // For an AggregateException this shows the first inner exception's message;
                    // for anything else it shows the exception's own message.
                    AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.Error_FailedToOpenFile), UserExceptionMessage(ex).Message);
                }
            }
            else
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.Error_FileCreationFailed), Strings.GetString(Strings.StringIndex.Error_FilePathInvalid));
            }
            // This runs after either branch, so the modal closes even when the file could not be
            // opened.
            _controller.CloseModal();
        }

        /// <summary>
        /// For an AggregateException with no inner exceptions, FirstOrDefault gives null and ??
        /// falls back to ex itself.
        /// </summary>
        Exception UserExceptionMessage(Exception ex) => (ex as AggregateException)?.InnerExceptions?.FirstOrDefault() ?? ex;

        #endregion helpers
    }
}
