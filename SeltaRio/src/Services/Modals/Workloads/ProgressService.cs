/*
 * Builds a progress modal view model once, in the constructor, with no error and a Cancel button
 * bound to the caller's action. GetViewModel returns that same instance on every call. One
 * constructor uses the "connecting" title filled in with the server name; the other takes a custom
 * title and message.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Workloads;
using SeltaRio.Models.ViewModels.Modals.Workloads;
using SeltaRio.Services.Modals.Base;
using System;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.Workloads
{
    public class ProgressService : BaseModalService
    {
        #region Variable(s)
        private ProgressViewModel viewModel;
        #endregion

        #region Constructor(s)
        public ProgressService(string serverName, Action<object> cancelCommand)
        {
            viewModel = new ProgressViewModel()
            {
                Title = string.Format(Strings.GetString(StringIndex._676_Connecting), serverName),
                Message = Strings.GetString(StringIndex._443_Please_Wait),
                Error = null
            };

            // The cancel behaviour comes entirely from the caller's action; the service only adds
            // the localized label.
            viewModel.CancelButton = new Utility.CustomObjects.ButtonObject(cancelCommand);
            viewModel.CancelButton.Text = Strings.GetString(StringIndex._323_Cancel);
        }

        public ProgressService(string title, string message, Action<object> cancelCommand)
        {
            viewModel = new ProgressViewModel()
            {
                Title = title,
                Message = message ?? Strings.GetString(StringIndex._443_Please_Wait),
                Error = null
            };

            viewModel.CancelButton = new Utility.CustomObjects.ButtonObject(cancelCommand);
            viewModel.CancelButton.Text = Strings.GetString(StringIndex._323_Cancel);
        }
        #endregion

        public ProgressViewModel GetViewModel()
        {
            return viewModel;
        }
    }
}
