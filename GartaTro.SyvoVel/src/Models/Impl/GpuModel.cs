/*
 * Converts WMI video controller entries into Gpu objects, splitting each name into a vendor word
 * and the remaining model text.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class GpuModel : IGpuModel
    {
        public List<Gpu> GetGpuList(WmiInformation wmiInformation)
        {
            var gpuList = new List<Gpu>();

            foreach (var item in wmiInformation.VideoController)
            {
                var gpu = new Gpu
                {
                    Description = item.Name,
                    MemoryBytes = item.AdapterRAM
                };

                var nameParts = item.Name.Split(' ');
                // A name of two or more words, e.g. "Acme Vision 500", gives Vendor "Acme" and
                // Model "Vision 500". A single-word name leaves Vendor unset and becomes the
                // Model.
                if (nameParts.Length >= 2)
                {
                    gpu.Vendor = nameParts[0];
                    gpu.Model = string.Join(" ", nameParts.Skip(1));
                }
                else
                {
                    gpu.Model = item.Name;
                }

                gpuList.Add(gpu);
            }

            return gpuList;
        }
    }
}
