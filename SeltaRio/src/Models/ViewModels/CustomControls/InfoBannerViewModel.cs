/*
 * Holds only the text that an info banner displays.
 */
namespace SeltaRio.Models.ViewModels.CustomControls
{
    public class InfoBannerViewModel
    {
        public string Text { get; set; } 
    }
}
