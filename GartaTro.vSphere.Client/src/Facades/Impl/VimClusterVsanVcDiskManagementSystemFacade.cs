/*
 * Asks the vSAN health port for the managed disks of one host. It uses a fixed disk management
 * system reference plus a HostSystem reference built from the given id.
 */
namespace GartaTro.vSphere.Client.Facades.Impl;

using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using Proxy = GartaTro.vSphere.vSan.Proxy;

public class VimClusterVsanVcDiskManagementSystemFacade : IVimClusterVsanVcDiskManagementSystemFacade
{
    /// <summary>
    /// A fixed reference to the disk management object, shared by every query from this instance.
    /// </summary>
    private readonly Proxy.ManagedObjectReference _this;

    public VimClusterVsanVcDiskManagementSystemFacade()
    {
        _this = new Proxy.ManagedObjectReference()
        {
            type = "VimClusterVsanVcDiskManagementSystem",
            Value = "vsan-disk-management-system"
        };
    }

    public async Task<Proxy.VimVsanHostVsanManagedDisksInfo> QueryVsanManagedDisks(Proxy.VsanhealthPortType vSanHealthPortType, string hostSystemId)
    {
        return await vSanHealthPortType.QueryVsanManagedDisksAsync(_this, new Proxy.ManagedObjectReference()
        {
            type = "HostSystem",
            Value = hostSystemId
        }, null);
    }
}
