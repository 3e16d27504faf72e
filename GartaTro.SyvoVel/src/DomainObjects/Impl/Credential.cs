/*
 * Holds a user name and password passed in directly.
 */
using System.Security;

namespace GartaTro.SyvoVel.DomainObjects.Impl
{
    public class Credential : ICredential
    {
        private readonly string _username;
        private readonly SecureString _password;

        public Credential(string username, SecureString password)
        {
            _username = username;
            _password = password;
        }

        public string Username => _username;
        public SecureString Password => _password;
    }
}
