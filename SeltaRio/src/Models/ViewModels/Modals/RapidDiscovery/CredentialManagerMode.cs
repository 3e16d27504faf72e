/*
 * Modes of the credential manager modal: empty or populated group manager, create, edit, remove
 * warning and group selector.
 */
namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public enum CredentialManagerMode
    {
        GroupManagerEmpty,
        GroupManager,
        CreateGroup,
        EditGroup,
        RemoveWarning,
        GroupSelector
    }
}
