/*
 * Holds a message modal's title, body, message type and a single OK button object.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals
{
    public class GenericMessageViewModel
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public MessageType Type { get; set; }

        public ButtonObject OkButton { get; set; }
    }
}
