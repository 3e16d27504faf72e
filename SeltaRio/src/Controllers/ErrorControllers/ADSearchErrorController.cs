/*
 * Shows a directory search error with a caller-supplied title and body, which go into the view
 * model the service builds. OpenModal blocks in ShowDialog until the dialog ends, and CloseModal
 * removes it from AppRunner's window stack and closes it, so each controller displays its error
 * once.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Services.Modals.ErrorServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class ADSearchErrorController : BaseModalController<ADSearchErrorModal, ADSearchErrorService>
    {
        public ADSearchErrorController(string title, string body)
        {
            _service = new ADSearchErrorService(this);
            _modal = new ADSearchErrorModal
            {
                DataContext = _service.GetViewModel(title, body)
            };
        }

        public override void OpenModal()
        {
            if (_modal == null)
            {
                return;
            }

            AppRunner.AddWindowToStack(_modal);
            // ShowDialog does not return until the window closes, so code after OpenModal waits
            // for the user.
            _modal.ShowDialog();
        }

        public override void CloseModal()
        {
            if (_modal == null)
            {
                return;
            }

            AppRunner.RemoveWindowFromStack(_modal);
            // Close ends the window for good; a closed WPF window cannot be shown again, so a new
            // controller is needed for the next error.
            _modal.Close();
        }
    }
}
