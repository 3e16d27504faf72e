/*
 * Backs the screen that lists validation results for imported files, one row per file, and lets
 * the user choose between two file types. Results, the type flag and all text arrive from outside.
 * FileResults and IsFileTypeOneChecked raise change notices, so they can be replaced while the
 * screen is shown. The radio buttons and navigation buttons exist both as plain text-plus-command
 * properties and as ButtonObject and RadioButtonObject wrappers, each set independently.
 */
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Helper.AssetType;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class VMAXFileValidationViewModel : INotifyPropertyChanged
    {
        #region Constructors
        public VMAXFileValidationViewModel()
        {
        }
        #endregion

        #region Properties
        public string HeaderText { get; set; }

        public string ParagraphOneText { get; set; }

        public string ColumnOneText { get; set; }

        public string ColumnTwoText { get; set; }

        public string ColumnThreeText { get; set; }

        public string YesText { get; set; }

        public string NoText { get; set; }

        public NotifyObject<bool> IsLegacy { get; set; }

        private ObservableCollection<VMAXFileValidationResultViewModel> _fileResults = null;
       
        /// <summary>
        /// Replacing the collection raises a notice so the results list rebinds. After the setter
        /// runs, the field holds exactly the assigned value, null included.
        /// </summary>
        public ObservableCollection<VMAXFileValidationResultViewModel> FileResults {
            get {
                return _fileResults;
            }
            set { 
                if (_fileResults == null)
                {
                    _fileResults = new ObservableCollection<VMAXFileValidationResultViewModel>();
                }
                _fileResults = value;
                NotifyPropertyChanged(nameof(FileResults));
            }
        }
        public string FileTypeOneRadioButtonText { get; set; }

        public string FileTypeTwoRadioButtonText { get; set; }
        
        public string BackButtonText { get; set; }

        public string CancelButtonText { get; set; }

        public string NextButtonText { get; set; }

        private bool _isFileTypeOneChecked = false;
        /// <summary>
        /// Starts false; the notice keeps the radio buttons in step when code changes the choice.
        /// </summary>
        public bool IsFileTypeOneChecked {
            get
            {
                return _isFileTypeOneChecked;
            }
            set
            {
                _isFileTypeOneChecked = value;
                NotifyPropertyChanged(nameof(IsFileTypeOneChecked));
            }
        }

        public ICommand BackButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public bool IsVmaxUpdateToggledOn { get; set; }

        public ButtonObject BackButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject NextButton { get; set; }

        /// <summary>
        /// Typed by VMAXFileTypes, so each radio button object carries the file type it stands for.
        /// </summary>
        public RadioButtonObject<VMAXFileTypes> FileTypeOne { get; set; }
        public RadioButtonObject<VMAXFileTypes> FileTypeTwo { get; set; }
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
