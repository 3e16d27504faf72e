/*
 * A factory hands out IDiskStateManagerService instances. Each one splits a Disk array into
 * physical servers as ServerViewModel, and into virtual machine servers and hypervisors as Server
 * entities.
 */
using System.Collections.Generic;
using DotNetPLog;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public interface IDiskStateManagerFactory
    {
        IDiskStateManagerService GetDiskStateManagerService();
    }

    public interface IDiskStateManagerService
    {
        List<ServerViewModel> GetPhysicalServers(Disk[] disks);
        List<Server> GetVirtualMachineServers(Disk[] disks);
        List<Server> GetHypervisors(Disk[] disks);
    }
}
