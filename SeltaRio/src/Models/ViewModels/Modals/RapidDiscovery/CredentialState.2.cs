/*
 * Whether a credential is new, removed, or already existing.
 */
namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    public enum CredentialState
    {
        New,
        Removed,
        Existing
    }
}
