/*
 * Supplies a warning prompt's icon text, two paragraphs and three choices (continue, cancel,
 * back), each label paired with a command.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class WarningViewModel
    {
        public string WarningIconText { get; set; }
        public string ParagraphOne { get; set; }
        public string ParagraphTwo { get; set; }
        public string ContinueText { get; set; }
        public string CancelText { get; set; }
        public string BackText { get; set; }
        /// <summary>
        /// Each command is set separately from its label, so a label can exist without a command
        /// behind it.
        /// </summary>
        public ICommand ContinueAction { get; set; }
        public ICommand CancelAction { get; set; }
        public ICommand BackAction { get; set; }
    }
}
