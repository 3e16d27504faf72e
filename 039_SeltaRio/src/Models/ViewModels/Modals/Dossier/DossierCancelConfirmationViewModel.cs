/*
 * Backs the "are you sure you want to cancel?" modal (Dossier and Kubernetes scans). Written from
 * DossierCancelConfirmationService and its callers, which set the Yes command.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Dossier
{
    public class DossierCancelConfirmationViewModel
    {
        public DossierCancelConfirmationViewModel()
        {
            YesButton = new ButtonObject();
            NoButton = new ButtonObject();
        }

        public string Title { get; set; }
        public string Paragraph { get; set; }
        public ButtonObject YesButton { get; set; }
        public ButtonObject NoButton { get; set; }
    }
}
