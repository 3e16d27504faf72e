/*
 * Converts storage device descriptions from either of two proxy models into one ScsiLun record.
 * The vSAN overload reads a storage pool disk and fills the capacity and SSD fields as well as the
 * identity fields. The other overload fills only the identity fields and leaves capacity and SSD
 * details for the caller to add.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using GartaTro.vSphere.vSan.Proxy;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class ScsiLunTranslator: IScsiLunTranslator
    {
        // vSAN overload - uses flat VimVsanHostStoragePoolDiskInfo structure
        public DomainObjects.ScsiLun Translate(VimVsanHostStoragePoolDiskInfo storagePoolDisk)
        {
            // The disk is cast to the vSAN proxy's ScsiLun type to reach the identity fields. SSD
            // and SCSI level become null when the service did not mark them as specified.
            return new DomainObjects.ScsiLun
            {
                IsSsd = storagePoolDisk.disk.ssdSpecified ? storagePoolDisk.disk.ssd : null,
                BlocksCount = storagePoolDisk.disk.capacity.block,
                BlocksSize = storagePoolDisk.disk.capacity.blockSize,
                CanonicalName = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).canonicalName,
                DisplayName = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).displayName,
                Vendor = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).vendor,
                Model = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).model,
                LunType = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).lunType,
                ScsiLevel = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).scsiLevelSpecified ? ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).scsiLevel : null,
                VStorageSupport = ((vSan.Proxy.ScsiLun)storagePoolDisk.disk).vStorageSupport
            };
        }

        // Proxy overload - uses base ScsiLun structure
        public DomainObjects.ScsiLun Translate(Proxy.ScsiLun proxyScsiLun)
        {
            // Only identity and type fields are copied. IsSsd, BlocksCount and BlocksSize are left
            // for the caller, as the host translator does for disks.
            return new DomainObjects.ScsiLun
            {
                DisplayName = proxyScsiLun.displayName,
                CanonicalName = proxyScsiLun.canonicalName,
                LunType = proxyScsiLun.lunType,
                Vendor = proxyScsiLun.vendor,
                Model = proxyScsiLun.model,
                ScsiLevel = proxyScsiLun.scsiLevel,
                VStorageSupport = proxyScsiLun.vStorageSupport
            };
        }
    }
}
