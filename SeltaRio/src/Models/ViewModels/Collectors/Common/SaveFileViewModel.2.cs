/*
 * Holds the display data and inputs for a save-file step (title, description, icon, file name and
 * target folder boxes, navigation buttons) and checks whether the chosen location can be used.
 * IsValid runs its checks from cheapest to costliest and stops at the first failure: both boxes
 * filled, the folder exists, a throwaway file can be created in it, and the name passes a
 * character pattern. The constructor sets only Icon, Title and Description, so FileName and
 * SaveToTextBox must be assigned before IsValid is called.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Common
{
	public class SaveFileViewModel
	{
		public SaveFileViewModel()
		{
			Icon = new NotifyObject<ImageSource>() 
            { 
                Value = new BitmapImage(new global::System.Uri("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png")) 
            };
			Title = new NotifyObject<string>() { Value = "" };
            Description = new NotifyObject<string>() { Value = "" };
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

        /// <summary>
        /// True only when every check passes. The existence check comes before the write probe, so
        /// a missing folder is rejected without trying to create a file in it.
        /// </summary>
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

        /// <summary>
        /// Probes write access by creating a file with a random name and a one-byte buffer.
        /// DeleteOnClose removes it when the using block disposes it. Any exception, including a
        /// denied create, counts as not writable.
        /// </summary>
        private bool IsDirectoryWritable()
        {
            try
            {
                using (File.Create(Path.Combine(SaveToTextBox.Content, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The pattern allows one or more word characters, hyphens, dots or spaces. For example,
        /// "report 1.csv" passes, while "a/b.csv" and "x:y" fail.
        /// </summary>
        private bool ValidFileName()
        {
            return !string.IsNullOrEmpty(FileName.Content) && Regex.Match(FileName.Content, @"^[\w\-. ]+$").Success;
        }
    }
}
