/*
 * Fetches the service content by calling the port with a reference to the ServiceInstance object,
 * rebuilt on each call.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Client.DomainObjects;
using Proxy = GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades.Impl;

public class ServiceContentFacade : IServiceContentFacade
{
    public async Task<Proxy.ServiceContent> Get(Proxy.VimPortType vimPort)
    {
        var managedObjectReference = new Proxy.ManagedObjectReference
        {
            type = "ServiceInstance",
            Value = "ServiceInstance"
        };

        return await vimPort.RetrieveServiceContentAsync(managedObjectReference);
    }

}
