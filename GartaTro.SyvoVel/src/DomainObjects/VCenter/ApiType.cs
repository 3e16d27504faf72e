/*
 * What a vSphere server is: a vCenter, or a single host (ESXi) that answers by itself.
 */
namespace GartaTro.SyvoVel.DomainObjects.VCenter
{
    public enum ApiType
    {
        VirtualCenter,
        Server
    }
}
