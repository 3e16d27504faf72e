/*
 * Plain data holder for the identity confirmation step: title, instructions and button text, the
 * end user and consultant to show, a consultant logo, and three commands assigned by whoever
 * builds it. None of its properties raise change notification, so values must be set before a view
 * reads them.
 */
using SeltaRio.Models.Entities;
using System.Windows.Media;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class ConfirmIdentityStepViewModel
    {
        public string Title { get; set; }
        public string InstructionsText { get; set; }
        public Person EndUser { get; set; }
        public string ConsultantSectionTitle { get; set; }
        public string ConsultantSectionText { get; set; }
        public Person Consultant { get; set; }
        public ImageSource ConsultantLogo { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string ConfirmButtonText { get; set; }

        public ICommand GoBack { get; set; }
        public ICommand ConfirmIdentity { get; set; }
        public ICommand RefuteIdentity { get; set; }
    }
}
