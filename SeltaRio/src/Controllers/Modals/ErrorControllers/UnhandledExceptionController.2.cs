/*
 * Shows an unhandled-exception message with a title and body and can append a hyperlink. It works
 * like the generic error controller, except that the built-in support link always shows its own
 * address as its text. GetWindow and SetIgnoreErrorResponse give callers the window and the
 * service call.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Services.Modals.ErrorServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class UnhandledExceptionController : BaseModalController<UnhandledExceptionModal, UnhandledExceptionService>
    {
        public UnhandledExceptionController(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false) : base()
        {
            _service = new UnhandledExceptionService(this);
            _modal = new UnhandledExceptionModal
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
            if (displaySupportLink)
            {
                // Unlike the generic error controller, no custom text is accepted, so the address
                // doubles as the link text.
                string link = "https://support.example/hc/en-us/articles/360000165947";
                AddHyperlinkText(ref _modal.txtMessage, $"{body}\n<a href=\"{link}\">{link}</a>");
            }
        }

        public UnhandledExceptionController(string title, string body, string link, string linkText, bool promptStopErrors = false) : base()
        {
            _service = new UnhandledExceptionService(this);
            _modal = new UnhandledExceptionModal
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
            // The caller chooses both target and text, and the link is added every time, whatever
            // promptStopErrors is.
            AddHyperlinkText(ref _modal.txtMessage, $"{body}\n<a href=\"{link}\">{linkText}</a>");
        }

        /// <summary>
        /// Exposes the window so callers can work with it directly.
        /// </summary>
        public UnhandledExceptionModal GetWindow() => _modal;
        public void SetIgnoreErrorResponse() => _service.SetIgnoreErrorResponse();
    }
}
