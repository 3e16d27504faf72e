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
            // The identity fields come from the disk's ScsiLun base type. SSD and SCSI level become
            // null when the service did not mark them as specified.
            return new DomainObjects.ScsiLun
            {
                IsSsd = storagePoolDisk.disk.ssdSpecified ? storagePoolDisk.disk.ssd : null,
                BlocksCount = storagePoolDisk.disk.capacity.block,
                BlocksSize = storagePoolDisk.disk.capacity.blockSize,
                CanonicalName = storagePoolDisk.disk.canonicalName,
                DisplayName = storagePoolDisk.disk.displayName,
                Vendor = storagePoolDisk.disk.vendor,
                Model = storagePoolDisk.disk.model,
                LunType = storagePoolDisk.disk.lunType,
                ScsiLevel = storagePoolDisk.disk.scsiLevelSpecified ? storagePoolDisk.disk.scsiLevel : null,
                VStorageSupport = storagePoolDisk.disk.vStorageSupport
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
