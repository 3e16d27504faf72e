/*
 * Written for this build from its callers (Kubernetes UploadOptionsService, SaveFileController,
 * SaveFileService): how the save-file step is set up for the chosen output, its title, the
 * suggested file name, the icon and the Next button's text.
 */
using System.Windows.Media;

namespace SeltaRio.Models.Options
{
    public class SaveFileOptions
    {
        public string Title { get; set; }
        public string FileName { get; set; }
        public ImageSource Icon { get; set; }
        public string NextButtonText { get; set; }
    }
}
