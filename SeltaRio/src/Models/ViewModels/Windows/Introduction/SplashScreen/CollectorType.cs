/*
 * Collector edition: normal, public edition or partner; Normal is 0 and therefore the default.
 */
namespace SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen
{
    public enum CollectorType
    {
        Normal,
        PublicEdition,
        Partner
    }
}
