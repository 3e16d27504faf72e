/*
 * Derives the Gpu list from a target's collected WmiInformation.
 */
using System.Collections.Generic;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models
{
    public interface IGpuModel
    {
        List<Gpu> GetGpuList(WmiInformation wmiInformation);
    }
}
