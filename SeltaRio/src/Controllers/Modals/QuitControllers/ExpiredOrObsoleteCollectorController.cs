/*
 * Quit-flow modal for an expired or obsolete collector. Opening and closing keep the window in
 * AppRunner's window stack.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class ExpiredOrObsoleteCollectorController : BaseModalController<ExpiredOrObsoleteCollectorModal, ExpiredOrObsoleteCollectorService>
    {
        public ExpiredOrObsoleteCollectorController() : base()
        {
            _service = new ExpiredOrObsoleteCollectorService(this);

            _modal = new ExpiredOrObsoleteCollectorModal()
            {
                DataContext = _service.GetViewModel()
            };
        }

        /// <summary>
        /// The window is registered on AppRunner's stack before the blocking ShowDialog, so the
        /// stack lists it for as long as it is open.
        /// </summary>
        public override void OpenModal()
        {
            if (_modal != null)
            {
                AppRunner.AddWindowToStack(_modal);
            }

            _modal.ShowDialog();
        }

        /// <summary>
        /// The window is removed from the stack before it closes, which matches the push done when
        /// it was opened.
        /// </summary>
        public override void CloseModal()
        {
            if (_modal != null)
            {
                AppRunner.RemoveWindowFromStack(_modal);
            }

            _modal.Close();
        }
    }
}
