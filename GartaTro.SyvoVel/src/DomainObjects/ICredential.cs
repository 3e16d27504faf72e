/*
 * User name and SecureString password of one login, as the discovery models consume them.
 */
using System.Security;

namespace GartaTro.SyvoVel.DomainObjects
{
    public interface ICredential
    {
        string Username { get; }
        SecureString Password { get; }
    }
}
