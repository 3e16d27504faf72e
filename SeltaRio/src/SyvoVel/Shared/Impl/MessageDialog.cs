/*
 * Shows error and info pop-ups modally. Each method gets the modal from its factory and registers
 * the modal's window with the app runner's window stack. It then blocks in ShowDialog until the
 * user dismisses the modal, and only after that unregisters and closes the window. Both methods
 * keep the same add, show, remove, close order.
 */
using DotNetPLog;
using SeltaRio.SyvoVel.ErrorMessage;
using SeltaRio.SyvoVel.ErrorMessage.Impl;
using SeltaRio.SyvoVel.InfoMessage;
using SeltaRio.SyvoVel.InfoMessage.Impl;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class MessageDialog : IMessageDialog
    {
        private readonly IErrorMessageFactory errorMessageFactory;
        private readonly IInfoModalFactory infoModalFactory;
        private readonly IAppRunner _appRunner;

        public MessageDialog(IErrorMessageFactory errorMessageFactory, IInfoModalFactory infoModalFactory, IAppRunner appRunner)
        {
            this.errorMessageFactory = errorMessageFactory;
            this.infoModalFactory = infoModalFactory;
            _appRunner = appRunner;
        }

        public void ShowError(string message)
        {
            IErrorMessageModal errorModal = errorMessageFactory.Get(message);
            // The window stays on the stack only while the modal is open; the remove call after
            // ShowDialog returns balances this add.
            _appRunner.AddWindowToStack(errorModal.Window);
            errorModal.ShowDialog();
            _appRunner.RemoveWindowFromStack(errorModal.Window);
            errorModal.Close();
        }

        public void ShowInfo(string title, string message)
        {
            IInfoModal infoModal = infoModalFactory.Get(title, message);
            _appRunner.AddWindowToStack(infoModal.Window);
            infoModal.ShowDialog();
            _appRunner.RemoveWindowFromStack(infoModal.Window);
            infoModal.Close();
        }
    }
}
