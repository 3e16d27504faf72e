/*
 * Asks the user to confirm whether to ignore or quit, then returns that intent. CloseModal(intent)
 * closes the window and records the choice; ShowModal reads it once the blocking dialog has
 * returned.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class VerifyIgnoreOrQuitController : BaseModalController<VerifyIgnoreOrQuitModal, VerifyIgnoreOrQuitService>
    {
        /// <summary>
        /// Holds the choice between CloseModal(intent) and the end of ShowModal, and keeps it
        /// across calls.
        /// </summary>
        private MessageBoxPromptResultQuitContinue _intent;

        public VerifyIgnoreOrQuitController() : base()
        {
            _service = new VerifyIgnoreOrQuitService(this);
            _modal = new VerifyIgnoreOrQuitModal()
            {
                DataContext = _service.GetViewModel()
            };
        }

        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        /// <summary>
        /// If the window closes without CloseModal(intent), this returns the enum's default value
        /// or the intent recorded by an earlier call.
        /// </summary>
        public void ShowModal(out MessageBoxPromptResultQuitContinue intent)
        {
            OpenModal();
            intent = _intent;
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

        /// <summary>
        /// The base close runs first, removing the window from the stack and closing it, and then
        /// the choice is recorded for ShowModal to read.
        /// </summary>
        public void CloseModal(MessageBoxPromptResultQuitContinue intent)
        {
            CloseModal();
            _intent = intent;
        }
    }
}
