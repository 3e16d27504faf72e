/*
 * None of the members has an explicit value, so New is 0 and is the default for any unset field of
 * this type.
 */
namespace SeltaRio.Models.ViewModels.Modals.RapidDiscovery
{
    /// <summary>
    /// The state of a credential within the list of credentials, includes:
    /// New: a new credential
    /// Removed: a credential to be removed
    /// Existing: credentials loaded in from storage
    /// </summary>
    public enum CredentialState
    {
        New,
        Removed,
        Existing
    }
}
