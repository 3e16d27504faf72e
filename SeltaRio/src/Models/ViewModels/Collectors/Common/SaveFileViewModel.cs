/*
 * Backs the step that saves the result file: title, description, icon, file name and target folder
 * fields, plus the navigation buttons. IsValid decides whether the chosen location can be used. It
 * runs the cheap emptiness checks first, then confirms the folder exists, probes it with a real
 * write, and last checks the name's characters.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Common
{
    public class SaveFileViewModel
    {
        /// <summary>
        /// Only the icon, title and description are built here. The text boxes and buttons stay
        /// null until the owner assigns them, and IsValid needs FileName and SaveToTextBox set.
        /// </summary>
        public SaveFileViewModel()
        {
            Icon = new NotifyObject<ImageSource>
            {
                Value = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png"))
            };

            Title = new NotifyObject<string>
            {
                Value = ""
            };
            Description = new NotifyObject<string>
            {
                Value = ""
            };

        }

        public NotifyObject<string> Title { get; set; }

        public NotifyObject<string> Description { get; set; }

        public string FileNameTitle { get; set; }
        public TextBoxObject FileName { get; set; }

        public TextBoxObject SaveFilePath { get; set; }

        public string SaveToTitle { get; set; }
        public TextBoxObject SaveToTextBox { get; set; }
        
        public ButtonObject Browse { get; set; }
        
        public NotifyObject<ImageSource> Icon { get; set; }

        public ButtonObject Back { get; set; }

        public ButtonObject Cancel { get; set; }
        public ButtonObject Next { get; set; }

        internal bool IsValid()
        {
            if (string.IsNullOrEmpty(SaveToTextBox.Content))
            {
                return false;
            }

            if (string.IsNullOrEmpty(FileName.Content))
            {
                return false;
            }

            if (!Directory.Exists(SaveToTextBox.Content))
            {
                return false;
            }

            if (!IsDirectoryWritable())
            {
                return false;
            }

            if (!ValidFileName())
            {
                return false;
            }

            return true;
        }

        private bool IsDirectoryWritable()
        {
            try
            {
                // Creates a randomly named file with a one-byte buffer and DeleteOnClose, so
                // disposing it removes it again. Any exception, such as access denied, counts as
                // not writable.
                using (var fs = System.IO.File.Create(Path.Combine(SaveToTextBox.Content, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)
                ) ;
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        private bool ValidFileName()
        {
            // Allows only word characters, hyphen, dot and space: "results 2.zip" passes, while
            // "a/b" or "x:y" fails. The five-second timeout makes a runaway match throw rather
            // than hang.
            return !string.IsNullOrEmpty(FileName.Content) && Regex.Match(FileName.Content, "^[\\w\\-. ]+$", RegexOptions.None, TimeSpan.FromSeconds(5)).Success;
        }
    }
}
