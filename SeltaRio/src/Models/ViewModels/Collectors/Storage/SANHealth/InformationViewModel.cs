/*
 * Holds the headers, paragraphs, button texts and commands for a SAN Health information screen
 * with cancel, done and download-utility buttons. It raises no change events, so values set after
 * binding do not reach the view.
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
        public ICommand CancelButtonAction { get; set; }
        public ICommand DoneButtonAction { get; set; }
        public ICommand DownloadUtilityButtonAction { get; set; }
    }
}
