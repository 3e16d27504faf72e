using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    /// <summary>
    /// One chosen file in a file-selection list: its path, name and remove button.
    /// </summary>
    public class FileSelectionAttributeModel
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string RemoveButtonText { get; set; }
        public ICommand RemoveButtonAction { get; set; }
        public string FileInformationMessage { get; set; }
    }
}
