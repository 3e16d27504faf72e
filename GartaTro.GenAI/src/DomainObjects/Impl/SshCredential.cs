/*
 * Holds a user name and password passed in directly, unlike CredentialWrapper, which reads them
 * from a collector-library credential.
 */
using System.Security;

namespace GartaTro.GenAI.DomainObjects.Impl
{
    public class SshCredential : ICredential
    {
        private readonly string _username;
        private readonly SecureString _password;

        public SshCredential(string username, SecureString password)
        {
            _username = username;
            _password = password;
        }

        public string Username => _username;
        public SecureString Password => _password;
    }
}
