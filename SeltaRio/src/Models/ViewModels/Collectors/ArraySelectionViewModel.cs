/*
 * The array-selection step (Compellent): the storage arrays the data manager reported, one of which
 * the user picks, and the step's buttons.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SeltaRio.Models.Entities;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class ArraySelectionViewModel
    {
        public string Title { get; set; }
        public List<ArraySelectionInformation> ScArrays { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
    }
}
