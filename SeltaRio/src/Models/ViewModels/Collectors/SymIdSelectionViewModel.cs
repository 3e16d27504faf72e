/*
 * The array-ID (SID) selection step of the VMAX/PowerMax flows: the IDs found, the chosen one, and
 * the step's texts and buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class SymIdSelectionViewModel : NotifyPropertyBase
    {
        private string _selectedSymID;

        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ColumnOneText { get; set; }
        public string ColumnTwoText { get; set; }
        public ObservableCollection<VMAXFileValidationResultViewModel> SymIdList { get; set; }

        public string SelectedSymID
        {
            get => _selectedSymID;
            set { _selectedSymID = value; NotifyPropertyChanged(); }
        }

        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public bool CanGoBack { get; set; }
        public Action<object> BackAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
