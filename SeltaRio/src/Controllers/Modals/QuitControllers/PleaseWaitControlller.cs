/*
 * Shows a please-wait modal during quitting. Opening and closing keep the window in AppRunner's
 * window stack, and a missing window is ignored.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class PleaseWaitControlller : BaseModalController<PleaseWaitModal, PleaseWaitService>
    {
        public PleaseWaitControlller() : base()
        {
            // Unlike the other services, this one is built without a reference to the controller,
            // so it cannot call back into it.
            _service = new PleaseWaitService();
            _modal = new PleaseWaitModal()
            {
                DataContext = _service.GetViewModel()
            };
        }

        /// <summary>
        /// A null window makes this a no-op. Otherwise the window is pushed onto the stack, and
        /// ShowDialog then blocks until CloseModal closes it from elsewhere.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public override void CloseModal()
        {
            if (_modal == null)
            {
                return;
            }
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
    }
}
