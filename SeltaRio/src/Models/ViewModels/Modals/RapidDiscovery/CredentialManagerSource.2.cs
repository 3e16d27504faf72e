namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    /// <summary>
    /// This enumeration shows which step is calling the DRLoginModel 
    /// </summary>
    public enum CredentialManagerSource
    {
        /// <summary>
        /// Credenital Manager Button Clicked
        /// </summary>
        CredentialManagerButton,
        /// <summary>
        /// Wmi Button Clicked
        /// </summary>
        WmiButton,
        /// <summary>
        /// SSH Button Clicked 
        /// </summary>
        SshButton
    }
}
