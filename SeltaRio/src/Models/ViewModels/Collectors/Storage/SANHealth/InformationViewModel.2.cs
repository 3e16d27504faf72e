/*
 * Text-only information page model: three headers, three paragraphs, three button labels and an
 * ICommand for each button, all assigned by the caller with no defaults.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Storage.SANHealth
{
    public class InformationViewModel
    {
        public string HeaderOne { get; set; }
        public string HeaderTwo { get; set; }
        public string HeaderThree { get; set; }

        public string ParagraphOne { get; set; }
        public string ParagraphTwo { get; set; }
        public string ParagraphThree { get; set; }

        public string CancelButtonText { get; set; }
        public string DoneButtonText { get; set; }
        public string DownloadUtilityButtonText { get; set; }

        /// <summary>
        /// Each command pairs with the label of the same prefix above.
        /// </summary>
        public ICommand CancelButtonAction { get; set; }
        public ICommand DoneButtonAction { get; set; }
        public ICommand DownloadUtilityButtonAction { get; set; }
    }
}
