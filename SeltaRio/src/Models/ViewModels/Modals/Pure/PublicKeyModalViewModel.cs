/*
 * The Pure "Get Public Key" window: the public key to register as an API client, and its copy and
 * cancel buttons.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Pure
{
    public class PublicKeyModalViewModel
    {
        public string Title { get; set; }
        public string ParagraphOne { get; set; }
        public string PublicKeyDisplayTitle { get; set; }
        public TextBoxObject PublicKey { get; set; }
        public ButtonObject CopyToClipboard { get; set; }
        public ButtonObject Cancel { get; set; }
    }
}
