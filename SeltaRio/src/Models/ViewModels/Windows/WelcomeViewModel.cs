/*
 * Holds the welcome window's text, logo and language choices, plus commands for setting the
 * language and getting started.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.Models.ViewModels.Windows
{
    public class WelcomeViewModel
    {
        public string WindowTitle { get; set; }//main window title
        public string ApplicationTitle { get; set; }
        public string VersionText { get; set; }
        public string PoweredByText { get; set; }
        public string GetStartedButtonText { get; set; }
        public string SelectedLanguage { get; set; }
        public string Title { get; set; }//window title
        public bool IsUnregistered { get; set; }
        public ImageSource Logo { get; set; }

        public Dictionary<string, string> Languages { get; set; }
        /// <summary>
        /// Both commands are assigned from outside. Nothing in this class creates or calls them.
        /// </summary>
        public ICommand SetLanguage { get; set; }
        public ICommand GetStarted { get; set; }
    }
}
