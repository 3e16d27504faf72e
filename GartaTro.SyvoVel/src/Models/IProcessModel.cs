/*
 * Declares one asynchronous, cancellable call that reads a list of processes through a WMI
 * connector the caller supplies.
 */
using System.Collections.Generic;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.SyvoVel.BusinessObjects;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Models
{
    public interface IProcessModel
    {
        Task<List<Process>> GetProcesses(IWmiConnector wmiConnector, CancellationToken cancellationToken);
    }
}
