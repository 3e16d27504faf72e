/*
 * Queries vSAN space usage for one cluster through the vSAN health port, using a fixed space
 * report system reference built once per instance. The cluster id is wrapped in a ComputeResource
 * reference, and the result is null when the response or its value is null.
 */
namespace GartaTro.vSphere.Client.Facades.Impl;

using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using Proxy = GartaTro.vSphere.vSan.Proxy;


public class VsanSpaceReportSystemFacade : IVsanSpaceReportSystemFacade
{
    private readonly Proxy.ManagedObjectReference _this;

    public VsanSpaceReportSystemFacade()
    {
        _this = new Proxy.ManagedObjectReference()
        {
            type = "VsanSpaceReportSystem",
            Value = "vsan-cluster-space-report-system"
        };
    }

    public async Task<Proxy.VsanSpaceUsage> GetVsanSpaceUsage(Proxy.VsanhealthPortType vSanHealthPortType, string clusterId)
    {
        var request = new Proxy.VsanQuerySpaceUsageRequest
        {
            _this = _this,
            cluster = new Proxy.ManagedObjectReference
            {
                type = "ComputeResource",
                Value = clusterId
            }
        };

        // The request object form is used so both references travel in one message.
        var response = await vSanHealthPortType.VsanQuerySpaceUsageAsync(request);

        return response?.returnval;
    }
}
