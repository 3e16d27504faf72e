/*
 * Creates a vSAN health port from an existing client session, so login must come first.
 */
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.vSan.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IVsanhealthPortTypeFactory
    {
        VsanhealthPortType Create(ClientSession clientSession);
    }
}
