/*
 * User name and SecureString password in the form the tool consumes.
 */
using System.Security;

namespace GartaTro.GenAI.DomainObjects
{
    public interface ICredential
    {
        string Username { get; }
        SecureString Password { get; }
    }
}
