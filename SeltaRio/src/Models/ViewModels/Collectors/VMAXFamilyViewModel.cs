/*
 * Backs the screen where the user picks the product family the data comes from and can browse for
 * files. Commands for the two family selections, navigation and browsing are assigned from
 * outside. SelectedVmaxFamilyType, IsNextButtonEnabled and IsLegacySelected raise change notices,
 * so handlers can set them after the view is bound, and the selection and Next button follow. The
 * text properties raise no notices, so they must be set beforehand.
 */
using GartaTro.AssetType.PowerMax.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class VMAXFamilyViewModel : INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region Enums        
        #endregion

        #region Actions

        #endregion

        #region Constructors
        public VMAXFamilyViewModel()
        {
        }
        #endregion

        #region Properties
        public string HeaderText { get; set; }

        public string ParagraphOneText { get; set; }

        public string SelectionOneHeader { get; set; }

        public string SelectionTwoHeader { get; set; }

        public string SelectionThreeHeader { get; set; }

        public string ComingSoonText { get; set; }

        public string SelectButtonText { get; set; }

        public string BackButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NextButtonText { get; set; }

        public ICommand SelectVMAXLegacyAction { get; set; }

        public ICommand SelectVMAX3Action { get; set; }

        public ICommand BackButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }
        public ICommand BrowseForFileButtonAction { get; set; }

        public string BrowseForFileButtonText { get; set; }

        public ObservableCollection<FileSelectionAttributeModel> FileSelectionAttribute { get; set; }

        private PowerMaxProductType _selectedVmaxFamilyType;

        /// <summary>
        /// Holds the chosen family; the notice lets bindings that compare against it refresh when a
        /// selection command changes it.
        /// </summary>
        public PowerMaxProductType SelectedVmaxFamilyType { 
            get => _selectedVmaxFamilyType;
            set {
                _selectedVmaxFamilyType = value;
                NotifyPropertyChanged(nameof(SelectedVmaxFamilyType));
            } 
        }

        private bool _isNextButtonEnabled;
        /// <summary>
        /// A plain flag the view can bind to directly, separate from any CanExecute on
        /// NextButtonAction, so the code that sets the selection must also set this.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get
            {
                return _isNextButtonEnabled;
            }
            set
            {
                _isNextButtonEnabled = value;
                NotifyPropertyChanged(nameof(IsNextButtonEnabled));
            }
        }

        private bool _isLegacySelected;
        /// <summary>
        /// Kept separate from SelectedVmaxFamilyType; nothing here keeps the two in step, so
        /// handlers must set both.
        /// </summary>
        public bool IsLegacySelected
        {
            get => _isLegacySelected;
            set
            {
                _isLegacySelected = value;
                NotifyPropertyChanged(nameof(IsLegacySelected));
            }
        }

        /// <summary>
        /// Whether the PowerMax 4 toggle (01_23_42109_VMAX4) is on.
        /// </summary>
        public bool IsPmax4Enabled { get; set; }
		#endregion

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
