/*
 * Builds a new error modal on each call. The modal's view model gets the message and the shared
 * app runner, and it uses the runner to move the main menu to its Help tab.
 */
using SeltaRio.Controls.Modals.MessageModals;
using System.Windows;
using System.Windows.Controls;
using SeltaRio.SyvoVel.Shared;

namespace SeltaRio.SyvoVel.ErrorMessage.Impl
{
    public class ErrorMessageModalFactory : IErrorMessageFactory
    {
        private readonly IAppRunner _appRunner;

        public string ErrorMessage { get; set; }

        public ErrorMessageModalFactory(IAppRunner appRunner)
        {
            _appRunner = appRunner;
        }

        public IErrorMessageModal Get(string errorMessage)
        {
            return new ErrorModal(new ErrorMessageViewModel(_appRunner, errorMessage));
        }
    }
}
