/*
 * Splits a disk array three ways: physical servers as view models, and virtual machine servers and
 * hypervisors as plain Server objects.
 */
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System.Collections.Generic;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public interface IDiskStateManagerService
    {

        List<ServerViewModel> GetPhysicalServers(Disk[] disks);

         List<Server> GetVirtualMachineServers(Disk[] disks);

        List<Server> GetHypervisors(Disk[] disks);

    }
}
