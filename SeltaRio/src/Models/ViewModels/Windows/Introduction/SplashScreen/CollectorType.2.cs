namespace SeltaRio.Models.ViewModels.Windows.Introduction.SplashScreen
{
    /// <summary>
    /// Represents identification for the type of collector requested to run.
    /// </summary>
    public enum CollectorType
    {
        /// <summary>
        /// Collector edition requested at start.
        /// </summary>
        Normal,
        PublicEdition,
        Partner
    }
}
