/*
 * Carries the collector type and version string that the splash screen shows.
 */
namespace SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen
{
    public class SplashScreenViewModel
    {
        public CollectorType CollectorType { get; set; }
        public string Version { get; set; }
    }
}
