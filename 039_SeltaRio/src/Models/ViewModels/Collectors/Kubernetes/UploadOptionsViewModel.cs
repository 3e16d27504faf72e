/*
 * Backs the output option page of the Kubernetes flow: upload now, upload later (.siokit) or
 * inventory (.xlsx). Written from its UploadOptionsService.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class UploadOptionsViewModel
    {
        public string Title { get; set; }
        public RadioButtonObject<CollectorRunOutputOptions> UploadNow { get; set; }
        public RadioButtonObject<CollectorRunOutputOptions> UploadLater { get; set; }
        public RadioButtonObject<CollectorRunOutputOptions> Inventory { get; set; }
        public RadioButtonObject<CollectorRunOutputOptions> SelectedObject { get; set; }
        public ButtonObject Next { get; set; }
        public ButtonObject Cancel { get; set; }
    }
}
