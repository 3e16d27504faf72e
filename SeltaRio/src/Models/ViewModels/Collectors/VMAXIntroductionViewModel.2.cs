/*
 * Supplies the texts for the VMAX introduction page: a header, an opening paragraph, performance
 * and configuration texts, and instructions. There are only cancel and next commands, so this page
 * offers no back step, and the class holds data only.
 */
using System.Windows.Input;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Workflow;
using SeltaRio.Models.Models.Workflow.Collectors;
using SeltaRio.Utility.Logging;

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
