/*
 * Adapts a collector-library credential to the tool's ICredential. The user name is read live on
 * each access, while the password is captured once.
 */
using System.Security;

using IEngCredential = GartaTro.Collector.Next.Interfaces.ICredential;

namespace GartaTro.GenAI.DomainObjects.Impl
{
    /// <summary>
    /// A wrapper around ICredential that allows right-sizing the interface to the tool's needs
    /// </summary>
    public class CredentialWrapper : ICredential
    {
        private readonly IEngCredential _credential;
        private readonly SecureString _password;

        public CredentialWrapper(IEngCredential credential)
        {
            _credential = credential;
            // .Result blocks the constructing thread until GetPassword completes. The same
            // SecureString is then returned on every access.
            _password = _credential.GetPassword().Result;
        }

        public string Username => _credential.UserName;
        public SecureString Password => _password;
    }
}
