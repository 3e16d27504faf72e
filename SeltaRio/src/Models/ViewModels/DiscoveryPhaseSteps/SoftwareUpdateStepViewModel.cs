/*
 * Extends the software update view model for use as a discovery step, adding confirm button text,
 * back and continue commands, and a bindable CanGoBack flag.
 */
using SeltaRio.Models.ViewModels.Windows.MainMenu;
using SeltaRio.Utility.CustomObjects;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class SoftwareUpdateStepViewModel: SoftwareUpdateViewModel
    {
        /// <summary>
        /// Runs the base constructor first, then sets both customer-experience properties to new
        /// NotifyObject&lt;bool&gt; instances.
        /// </summary>
        public SoftwareUpdateStepViewModel() : base()
        {
            this.ShowCustomerExperienceImprovementProgram = new NotifyObject<bool>();
            this.CustomerExperienceImprovementProgram = new NotifyObject<bool>();
        }

        public string ConfirmButtonText { get; set; }
        public ICommand GoBack { get; set; }
        public ICommand Continue { get; set; }

        private bool _canGoBack;
        public bool CanGoBack
        {
            get
            {
                return _canGoBack;
            }
            set
            {
                // No equality guard, so each assignment notifies, even with an unchanged value.
                _canGoBack = value;
                NotifyPropertyChanged();
            }
        }
    }
}
