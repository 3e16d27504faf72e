/*
 * Shows a general error with a title and body and can append a hyperlink to the message. One
 * constructor can add a fixed support link; the other always adds a caller-given link. GetWindow
 * exposes the window, and SetIgnoreErrorResponse passes through to the service.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.ErrorModals;
using SeltaRio.Models.ViewModels.Modals.ErrorViewModels;
using SeltaRio.Services.Modals.ErrorServices;
using System;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ErrorControllers
{
    [ExcludeFromCodeCoverage]
    public class GenericErrorController : BaseModalController<GenericErrorModal, GenericErrorService>
    {
        public GenericErrorController(string title, string body, bool displaySupportLink = false, bool promptStopErrors = false, string supportText = null) : base()
        {
            _service = new GenericErrorService(this);

            _modal = new GenericErrorModal()
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
            // When requested, the bound message is replaced by the body followed by an anchor,
            // which AddHyperlinkText renders into the modal's txtMessage field.
            if (displaySupportLink)
            {
                string supportLink = "https://support.example/hc/en-us/articles/360000165947";
                // A null or empty supportText makes the link show its own address as its text;
                // otherwise supportText is shown.
                string linkText = String.IsNullOrEmpty(supportText) ? supportLink : supportText;
                AddHyperlinkText(ref _modal.txtMessage, $"{body}\n<a href=\"{supportLink}\">{linkText}</a>");
            }
        }

        public GenericErrorController(string title, string body, string link, string linkText, bool promptStopErrors = false) : base()
        {
            _service = new GenericErrorService(this);
            _modal = new GenericErrorModal()
            {
                DataContext = _service.GetViewModel(title, body, promptStopErrors)
            };
            // Always adds a link in this overload. A null link or linkText is inserted as empty
            // text by the interpolation.
            AddHyperlinkText(ref _modal.txtMessage, $"{body}\n<a href=\"{link}\">{linkText}</a>");
        }

        /// <summary>
        /// Gives callers the window itself, for example to set an owner or read its state.
        /// </summary>
        public GenericErrorModal GetWindow() => _modal;
        public void SetIgnoreErrorResponse() => _service.SetIgnoreErrorResponse();
    }
}
