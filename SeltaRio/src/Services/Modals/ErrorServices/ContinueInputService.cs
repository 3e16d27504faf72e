/*
 * Builds a Yes/No dialog view model from a caller-supplied title and body. Both buttons' commands
 * call ResponseSelected, which records the choice on that same view model and then asks the
 * injected controller to close. The object returned to the caller is therefore also where the
 * result is read afterwards.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ErrorControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using System.Windows;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.ErrorServices
{
    /// <summary>
    /// Yes/No prompt with caller-supplied texts; the answer is stored on the view model's Continue.
    /// </summary>
    public class ContinueInputService : BaseModalService
    {
        #region Variable(s)
        private ContinueInputController _controller;
        #endregion

        #region Constructor(s)
        public ContinueInputService(ContinueInputController controller)
        {
            _controller = controller;
        }
        #endregion

        public ContinueInputViewModel GetViewModel(string title, string body)
        {
            // Both buttons start with text only; their Command properties are filled in below,
            // once viewModel holds the new object.
            ContinueInputViewModel viewModel = new ContinueInputViewModel()
            {
                Title = title,
                Body = body,
                YesButton = new ButtonObject()
                {
                    Text = Strings.GetString(StringIndex._339_Yes),
                },
                NoButton = new ButtonObject()
                {
                    Text = Strings.GetString(StringIndex._328_No),
                }
            };

            // This lambda captures the local viewModel. C# does not allow a local to be used
            // inside its own initializer, so the commands cannot be set in the object initializer
            // above and must be attached here.
            var yesAction = new Action<object>((x) =>
            {
                ResponseSelected(viewModel, true);
            });
            viewModel.YesButton.Command = new RelayCommand(yesAction);

            // No maps to false. As with Yes, the command parameter x is never used.
            var noAction = new Action<object>((x) =>
            {
                ResponseSelected(viewModel, false);
            });
            viewModel.NoButton.Command = new RelayCommand(noAction);

            return viewModel;
        }

        /// <summary>
        /// The answer is written before the dialog closes so the caller can read viewModel.Continue
        /// after it.
        /// </summary>
        private void ResponseSelected(ContinueInputViewModel viewModel, bool response)
        {
            viewModel.Continue = response;
            _controller.CloseModal();
        }
    }
}
