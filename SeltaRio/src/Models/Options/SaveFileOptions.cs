/*
 * How the save-file step is set up for the chosen output, its title, the suggested file name, the
 * icon and the Next button's text; the Kubernetes UploadOptionsService, SaveFileController and
 * SaveFileService use it.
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
