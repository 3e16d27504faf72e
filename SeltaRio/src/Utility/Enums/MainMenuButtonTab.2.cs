namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Tabs available in the main button navigation
    /// </summary>
    public enum MainMenuButtonTab
    {
        /// <summary>
        /// None is the default, meaning no tab is selected.
        /// </summary>
        None,
        Collection,
        UploadSiokit,
        About,
        Help,
        LaunchWebPortal,
        SoftwareUpdate
    }
}
