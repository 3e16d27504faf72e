/*
 * Holds the fixed text and cancel and next commands for the introduction screen about performance
 * and configuration collection. It raises no change notices, so all values must be set before the
 * view binds.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class VMAXIntroductionViewModel
    {
        public string ParagraphOneText { get; set; }

        public string PerformanceText { get; set; }

        public string ConfigurationText { get; set; }

        public string HeaderText { get; set; }

        public string InstructionsParagraphText { get; set; }

        public string CancelButtonText { get; set; }

        public string NextButtonText { get; set; }


        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
