/*
 * The closing step, its outcome texts, the Excel path in inventory mode and the web portal / run
 * again / quit buttons; KubernetesCompleteService uses it.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class KubernetesCompleteViewModel
    {
        public bool IsSuccessful { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string PathMessage { get; set; }
        public string Path { get; set; }
        public ButtonObject LaunchWebPortal { get; set; }
        public ButtonObject RunAnotherCollection { get; set; }
        public ButtonObject Quit { get; set; }
    }
}
