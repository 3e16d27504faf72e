/*
 * One array ID (SID) found in VMAX/PowerMax files, as the SID-selection and file-validation steps
 * list it: its radio button, model, support status and the files that belong to it.
 */
using System.Collections.Generic;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Helper.AssetType;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class VMAXFileValidationResultViewModel : NotifyPropertyBase
    {
        private bool _isSelected;

        public RadioButtonObject<string> SymId { get; set; }
        public string Id { get; set; }
        public bool CanSelect { get; set; }
        public string ModelNumber { get; set; }
        public string ModelId { get; set; }
        public bool Status { get; set; }
        public string StatusMessage { get; set; }
        public List<VMAXFileValidationFileResult> Files { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; NotifyPropertyChanged(); }
        }
    }

    /// <summary>
    /// One telemetry file under an array ID: whether the array is in the solutions database, its
    /// file type and whether it is chosen for collection.
    /// </summary>
    public class VMAXFileValidationFileResult : NotifyPropertyBase
    {
        private bool _isSelected;

        public string FilePath { get; set; }
        public string FileName { get; set; }
        public bool InSolutionsDb { get; set; }
        public VMAXFileTypes FileType { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; NotifyPropertyChanged(); }
        }
    }
}
