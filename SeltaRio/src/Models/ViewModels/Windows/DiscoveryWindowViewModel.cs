/*
 * Holds the title text of the discovery window.
 */
namespace SeltaRio.Models.ViewModels.Windows
{
    public class DiscoveryWindowViewModel
    {
        public string WindowTitle { get; set; }
    }
}
