/*
 * Backs the last page of the Kubernetes flow: the outcome title and message, the Excel file path
 * when one was written, and the quit / run again / web portal buttons. Written from
 * KubernetesCompleteService.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class KubernetesCompleteViewModel
    {
        public bool IsSuccessful { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public string PathMessage { get; set; }
        public ButtonObject LaunchWebPortal { get; set; }
        public ButtonObject Quit { get; set; }
        public ButtonObject RunAnotherCollection { get; set; }
    }
}
