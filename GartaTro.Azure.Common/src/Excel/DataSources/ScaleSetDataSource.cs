/*
 * Turns each VM scale set into one row, in source order, taking capacity and VM count as 0 when
 * absent and joining the image reference into a publisher:offer:sku:version URN.
 */
using System.Collections.Generic;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class ScaleSetDataSource : ISheetDataSource<ScaleSet>
    {
        public IList<ScaleSet> GetRows(AzureRoot azureRoot)
        {
            var scaleSets = new List<ScaleSet>();

            var resources = azureRoot.Resources?.VirtualMachineScaleSets;

            // With no scale set collection the empty list is returned.
            if (resources != null)
            {
                foreach (var vmss in resources)
                {
                    var source = vmss.VirtualMachineProfile?.StorageProfile?.ImageReference;

                    var imageUrn = $"{source?.Publisher}:{source?.Offer}:{source?.Sku}:{source?.Version}";
                    // If every image part is missing, the URN would be ":::"; stripping colons
                    // leaves nothing, so it becomes empty, while a partial one such as "pub:::" is
                    // kept.
                    if (string.IsNullOrWhiteSpace(imageUrn.Replace(":", string.Empty)))
                        imageUrn = string.Empty;

                    scaleSets.Add(new ScaleSet
                    {
                        Id = vmss.Id,
                        Capacity = vmss.Sku?.Capacity ?? 0,
                        ImageURN = imageUrn,
                        Location = vmss.Location,
                        Name = vmss.Name,
                        NumberOfVms = vmss.VirtualMachines?.Count ?? 0,
                        Sku = vmss.Sku?.Name,
                        UniqueId = vmss.UniqueId
                    });
                }
            }
            return scaleSets;
        }
    }
}
