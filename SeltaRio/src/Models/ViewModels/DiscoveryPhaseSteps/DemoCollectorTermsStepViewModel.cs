/*
 * Plain holder for a terms step: title, notes, three button labels, and back, cancel and continue
 * commands, all set by whoever creates it, with no change notification.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Models;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class DemoCollectorTermsStepViewModel
    {
        public string Title { get; set; }
        public string Notes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string ContinueButtonText { get; set; }

        public ICommand GoBack { get; set; }
        public ICommand Cancel { get; set; }
        public ICommand Continue { get; set; }
    }
}
