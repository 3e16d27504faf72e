/*
 * Reads Cpu entries from WmiInformation and reduces a Cpu list to a net clock speed in MHz and a
 * core count.
 */
using System.Collections.Generic;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models
{
    public interface ICpuModel
    {
        List<Cpu> GetCpuList(WmiInformation wmiInformation);
        double GetNetClockSpeedMhz(List<Cpu> cpuList);
        int GetCoresCount(List<Cpu> cpuList);
    }
}
