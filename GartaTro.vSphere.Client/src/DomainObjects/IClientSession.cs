/*
 * An open session on a management server, as returned by the session controller's Login and taken
 * by every other controller. Its content stays with the implementation.
 */
namespace GartaTro.vSphere.Client.DomainObjects
{
    public interface IClientSession
    {
    }
}
