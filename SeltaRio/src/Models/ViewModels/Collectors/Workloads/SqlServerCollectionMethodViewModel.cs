/*
 * Backs the screen where the user chooses whether a database-server collection gathers performance
 * and configuration data or configuration only. Each choice has its own flag and change notice for
 * a radio button binding, and an info banner view model can be shown alongside. Navigation
 * commands and text are assigned from outside.
 */
using SeltaRio.Models.ViewModels.CustomControls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class SqlServerCollectionMethodViewModel : INotifyPropertyChanged
    {

        #region Constructor
        /// <summary>
        /// Defaults to performance plus configuration, so one option is already selected when the
        /// screen first appears.
        /// </summary>
        public SqlServerCollectionMethodViewModel()
        {
            _performanceAndConfigChecked = true;
            _configOnlyChecked = false;
        }

        #endregion

        #region Properties

        public string HeaderText { get; set; }

        public string HintText { get; set; }

        public string BackButtonText { get; set; }

        public string NextButtonText { get; set; }

        public string SyvoVelRadioButton { get; set; }
 
        public string ConfigOnlyRadioButton { get; set; }

        public ICommand BackButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Data Members

        /// <summary>
        /// Private auto-properties serve as backing stores. The two flags are independent: nothing
        /// here clears one when the other is set.
        /// </summary>
        private bool _performanceAndConfigChecked { get; set; }
        private bool _configOnlyChecked { get; set; }

        #endregion Data Members

        #region Presentation Properties

        public bool PerformanceAndConfigChecked
        {
            get => _performanceAndConfigChecked;
            set
            {
                _performanceAndConfigChecked = value;
                OnPropertyChanged(nameof(PerformanceAndConfigChecked));
            }
        }

        public bool ConfigOnlyChecked
        {
            get => _configOnlyChecked;
            set
            {
                _configOnlyChecked = value;
                OnPropertyChanged(nameof(ConfigOnlyChecked));
            }
        }

        public InfoBannerViewModel InfoBannerVm { get; set; }
        #endregion
        /// <summary>
        /// Protected virtual, so a derived class can add work when a property changes.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
