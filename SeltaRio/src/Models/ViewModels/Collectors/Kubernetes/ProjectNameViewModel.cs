/*
 * Written for this build from its caller (Kubernetes ProjectNameService): the Kubernetes project
 * name step, its texts, the name box and the Back/Cancel/Next buttons.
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
