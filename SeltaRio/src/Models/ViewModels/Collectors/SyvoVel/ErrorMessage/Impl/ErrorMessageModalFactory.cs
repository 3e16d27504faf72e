/*
 * Creates ErrorModal dialogs whose view models all share the app runner given at construction,
 * which the Help button uses to switch tabs.
 */
using SeltaRio.Controls.Modals.MessageModals;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ErrorMessage.Impl
{
    public class ErrorMessageModalFactory : IErrorMessageFactory
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Passed unchanged to every ErrorMessageViewModel this factory creates.
        /// </summary>
        private readonly Collectors.SyvoVel.Shared.IAppRunner _appRunner;

        public ErrorMessageModalFactory(Collectors.SyvoVel.Shared.IAppRunner appRunner)
        {
            _appRunner = appRunner;
        }

        public IErrorMessageModal Get(string errorMessage) => new ErrorModal(new ErrorMessageViewModel(_appRunner, errorMessage));
    }
}
