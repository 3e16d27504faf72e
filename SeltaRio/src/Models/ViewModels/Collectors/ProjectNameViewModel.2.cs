/*
 * Carries the header, optional description, hint, back/next button labels and their commands for a
 * project-name prompt, all set by the creator.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class ProjectNameViewModel
    {
        public string HeaderText { get; set; }
        /// <summary>
        /// Recomputed on each read; null or "" gives false, but a single space gives true.
        /// </summary>
        public bool HasDescription => !string.IsNullOrEmpty(DescriptionText);
        public string DescriptionText { get; set; }
        public string HintText { get; set; }
        public string BackButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
