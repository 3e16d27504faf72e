/*
 * Asks the server's performance manager for the performance provider summary of one host and
 * returns only its refresh rate. It takes the port and service content from the client session
 * model for each call and keeps no state of its own.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Models.Impl;

public class PerfProviderSummaryModel : IPerfProviderSummaryModel
{
    private readonly IClientSessionModel _clientSessionModel;

    public PerfProviderSummaryModel(IClientSessionModel clientSessionModel)
    {
        _clientSessionModel = clientSessionModel;
    }
        
    public async Task<PerfProviderSummary> Get(
        IClientSession clientSession, 
        string hostManagedObjectId)
    {
        var vimPort = _clientSessionModel.GetVimPort(clientSession);
        var serviceContent = _clientSessionModel.GetServiceContent(clientSession);

        // The id is always wrapped as a HostSystem reference, so it must be a host's managed
        // object id.
        var proxyPerfProviderSummary = await vimPort.QueryPerfProviderSummaryAsync(
            serviceContent.perfManager, 
            new ManagedObjectReference()
            {
                type = "HostSystem",
                Value = hostManagedObjectId
            });

        // Only refreshRate is copied from the proxy summary, and the rest of the reply is
        // discarded.
        return new PerfProviderSummary()
        {
            RefreshRate = proxyPerfProviderSummary.refreshRate
        };
    }
}
