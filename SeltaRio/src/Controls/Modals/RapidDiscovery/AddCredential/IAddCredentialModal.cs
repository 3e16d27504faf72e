/*
 * Credential modal whose outcome is exposed through CredentialResult.
 */
namespace SeltaRio.Controls.Modals.RapidDiscovery.AddCredential
{
    public interface IAddCredentialModal : IModalWindow
    {
        ICredentialResult CredentialResult { get; }
    }
}
