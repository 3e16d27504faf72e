/*
 * Set-up of the shared save-file step (SaveFileController/SaveFileService): its title, proposed
 * file name, icon and Next button text, as the collectors (Kubernetes, Dossier) fill it in.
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
