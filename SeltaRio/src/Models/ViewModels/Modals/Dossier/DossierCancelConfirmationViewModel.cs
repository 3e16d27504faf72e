/*
 * Asks whether to cancel a running scan, Yes / No; DossierCancelConfirmationService and the
 * Kubernetes and file-system scan steps use it.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Dossier
{
    public class DossierCancelConfirmationViewModel
    {
        public string Title { get; set; }
        public string Paragraph { get; set; }
        public ButtonObject YesButton { get; set; } = new ButtonObject();
        public ButtonObject NoButton { get; set; } = new ButtonObject();
    }
}
