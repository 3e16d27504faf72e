/*
 * Holds the main menu window title and the unregistered flag.
 */
namespace SeltaRio.Models.ViewModels.Windows.MainMenu
{
    public class MainMenuViewModel
    {
        public string Title { get; set; }//window title
        public bool IsUnregistered { get; set; }
    }
}
