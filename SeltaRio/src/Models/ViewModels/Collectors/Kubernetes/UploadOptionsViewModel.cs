/*
 * The output choice (upload now, SIOKIT file, inventory Excel) as three radio buttons and the one
 * selected; the Kubernetes UploadOptionsService uses it.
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
