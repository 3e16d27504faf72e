/*
 * Names the .siokit (or inventory .xlsx) file and its folder; the Kubernetes SaveSiokitService uses
 * it. Title, description and icon change with the output option.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class SaveSiokitViewModel
    {
        public NotifyObject<string> Title { get; set; } = new NotifyObject<string>();
        public NotifyObject<string> Description { get; set; } = new NotifyObject<string>();
        public NotifyObject<ImageSource> Icon { get; set; } = new NotifyObject<ImageSource>();
        public TextBoxObject SaveFilePath { get; set; }
        public TextBoxObject FileName { get; set; }
        public ButtonObject Back { get; set; }
        public ButtonObject Browse { get; set; }
        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }

        public void SetTitle(string title) => Title.Value = title;

        public void SetDescription(string description) => Description.Value = description;

        /// <summary>
        /// The folder must exist and the name must hold only word characters, hyphens, dots and
        /// spaces (the rule the shared save-kit step uses).
        /// </summary>
        public bool VerifyFileValues()
        {
            return !string.IsNullOrWhiteSpace(FileName?.Content)
                && Regex.IsMatch(FileName.Content, "^[\\w\\-. ]+$")
                && !string.IsNullOrWhiteSpace(SaveFilePath?.Content)
                && Directory.Exists(SaveFilePath.Content);
        }
    }
}
