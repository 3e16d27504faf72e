/*
 * Holds the introduction page title and whether the app is unregistered.
 */
namespace SeltaRio.Models.ViewModels.Windows.Introduction
{
    public class IntroductionViewModel
    {
        public string Title { get; set; }//page title
        public bool IsUnregistered { get; set; }
    }
}
