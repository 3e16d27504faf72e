/*
 * The Kubernetes project name step, its texts, the name box and the Back/Cancel/Next buttons; the
 * Kubernetes ProjectNameService uses it.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class ProjectNameViewModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public TextBoxObject ProjectName { get; set; }
        public ButtonObject Back { get; set; }
        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }
    }
}
