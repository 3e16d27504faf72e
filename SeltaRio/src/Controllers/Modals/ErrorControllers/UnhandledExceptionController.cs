/*
 * Wraps the dialog shown for unhandled exceptions. A service builds the view model from a title, a
 * body and a flag for prompting to stop errors, and the modal is bound to it. The second
 * constructor also writes a link into the message. GetWindow exposes the window, and
 * SetIgnoreErrorResponse passes the ignore choice to the service.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Services.Modals.ErrorServices;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class UnhandledExceptionController :
        BaseModalController<UnhandledExceptionModal, UnhandledExceptionService>
    {
        public UnhandledExceptionController(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false)
        {
            _service = new UnhandledExceptionService(this);
            _modal = new UnhandledExceptionModal
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
        }

        public UnhandledExceptionController(string title, string body, string link, string linkText, bool promptStopErrors = false)
        {
            _service = new UnhandledExceptionService(this);
            _modal = new UnhandledExceptionModal
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
            // The text becomes the body, a newline, then an anchor tag built from link and
            // linkText. The modal's txtMessage field is passed by ref, so the helper may replace
            // that field.
            AddHyperlinkText(ref _modal.txtMessage, string.Format("{0}\n<a href=\"{1}\">{2}</a>", body, link, linkText));
        }

        public UnhandledExceptionModal GetWindow()
        {
            return _modal;
        }

        public void SetIgnoreErrorResponse()
        {
            _service.SetIgnoreErrorResponse();
        }
    }
}
