namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    /// <summary>
    /// An enumeration representing the various modes of the ReditialManagerModel window.
    /// the ReditialManagerModel window is used for both the RDA login, RDA Status, Credential Editor, and Wizard Panel #1 - Credential Manager 
    /// </summary>
    public enum CredentialManagerMode
    {
        /// <summary>
        /// In this mode the window used in the "empty" or "no credentials" mode and is basically asking the user to either add a secret or use an embedded credential group
        /// </summary>
        GroupManagerEmpty,
        /// <summary>
        /// In this mode, the editor allows the user to manage the list of Credential Groups 
        /// </summary>
        GroupManager,
        /// <summary>
        /// This mode shows the Credentail Editor without referrence to a row, used to add a new credential typically after a failure to connect with other credentials 
        /// </summary>
        CreateGroup,
        /// <summary>
        ///  This mode shows the credentail editor bound to a specific row and shows and/or hides components of the editor for editing secrets 
        /// </summary>
        EditGroup,
        /// <summary>
        /// Show the dialog that proceeds the user through the deletion of the credential 
        /// </summary>
        RemoveWarning, 

        /// <summary>
        /// Show the Credential Group Selector 
        /// </summary>
        GroupSelector
    }
}
