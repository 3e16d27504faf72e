/*
 * Builds a message modal whose view model the service makes from a message type, a title and a
 * body. The five-argument constructor does the same, then shows the body again with a link under
 * it.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Services.Modals;

namespace SeltaRio.Controllers.Modals
{
    [ExcludeFromCodeCoverage]
    public class GenericMessageController : BaseModalController<GenericMessageModal, GenericMessageService>
    {
        public GenericMessageController(MessageType type, string title, string body)
        {
            _service = new GenericMessageService(this);
            _modal = new GenericMessageModal
            {
                DataContext = _service.GetViewModel(type, title, body)
            };
        }

        public GenericMessageController(MessageType type, string title, string body, string link, string linkText)
            : this(type, title, body)
        {
            // Runs after the chained three-argument constructor has set _modal, so txtMessage
            // exists here. The text passed on is the body, a newline, and an anchor tag built from
            // link and linkText.
            AddHyperlinkText(ref _modal.txtMessage, $"{body}\n<a href=\"{link}\">{linkText}</a>");
        }
    }
}
