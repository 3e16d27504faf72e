/*
 * Hand-written stand-in for the generated vim25 proxy's virtual device and device backing types:
 * the whole class tree, so that any device or backing named by xsi:type in a virtual machine's
 * hardware list can be read. Only the members this library reads are declared.
 */
using System.Xml.Serialization;

namespace GartaTro.vSphere.Proxy
{
    [XmlInclude(typeof(VirtualCdrom))]
    [XmlInclude(typeof(VirtualController))]
    [XmlInclude(typeof(VirtualDisk))]
    [XmlInclude(typeof(VirtualEthernetCard))]
    [XmlInclude(typeof(VirtualFloppy))]
    [XmlInclude(typeof(VirtualKeyboard))]
    [XmlInclude(typeof(VirtualMachineVMCIDevice))]
    [XmlInclude(typeof(VirtualMachineVMIROM))]
    [XmlInclude(typeof(VirtualMachineVideoCard))]
    [XmlInclude(typeof(VirtualNVDIMM))]
    [XmlInclude(typeof(VirtualPCIPassthrough))]
    [XmlInclude(typeof(VirtualParallelPort))]
    [XmlInclude(typeof(VirtualPointingDevice))]
    [XmlInclude(typeof(VirtualPrecisionClock))]
    [XmlInclude(typeof(VirtualSCSIPassthrough))]
    [XmlInclude(typeof(VirtualSerialPort))]
    [XmlInclude(typeof(VirtualSoundCard))]
    [XmlInclude(typeof(VirtualTPM))]
    [XmlInclude(typeof(VirtualUSB))]
    [XmlInclude(typeof(VirtualWDT))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDevice
    {
        public int key;
        public VirtualDeviceBackingInfo backing;
        public int controllerKey;
        public int unitNumber;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdrom : VirtualDevice
    {
    }

    [XmlInclude(typeof(VirtualIDEController))]
    [XmlInclude(typeof(VirtualNVDIMMController))]
    [XmlInclude(typeof(VirtualNVMEController))]
    [XmlInclude(typeof(VirtualPCIController))]
    [XmlInclude(typeof(VirtualPS2Controller))]
    [XmlInclude(typeof(VirtualSATAController))]
    [XmlInclude(typeof(VirtualSCSIController))]
    [XmlInclude(typeof(VirtualSIOController))]
    [XmlInclude(typeof(VirtualUSBController))]
    [XmlInclude(typeof(VirtualUSBXHCIController))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualController : VirtualDevice
    {
        public int busNumber;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualIDEController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualNVDIMMController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualNVMEController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPS2Controller : VirtualController
    {
    }

    [XmlInclude(typeof(VirtualAHCIController))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSATAController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualAHCIController : VirtualSATAController
    {
    }

    [XmlInclude(typeof(ParaVirtualSCSIController))]
    [XmlInclude(typeof(VirtualBusLogicController))]
    [XmlInclude(typeof(VirtualLsiLogicController))]
    [XmlInclude(typeof(VirtualLsiLogicSASController))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSCSIController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class ParaVirtualSCSIController : VirtualSCSIController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualBusLogicController : VirtualSCSIController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualLsiLogicController : VirtualSCSIController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualLsiLogicSASController : VirtualSCSIController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSIOController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSBController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSBXHCIController : VirtualController
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDisk : VirtualDevice
    {
        public long capacityInKB;
        public long capacityInBytes;
    }

    [XmlInclude(typeof(VirtualE1000))]
    [XmlInclude(typeof(VirtualE1000e))]
    [XmlInclude(typeof(VirtualPCNet32))]
    [XmlInclude(typeof(VirtualSriovEthernetCard))]
    [XmlInclude(typeof(VirtualVmxnet))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEthernetCard : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualE1000 : VirtualEthernetCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualE1000e : VirtualEthernetCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCNet32 : VirtualEthernetCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSriovEthernetCard : VirtualEthernetCard
    {
    }

    [XmlInclude(typeof(VirtualVmxnet2))]
    [XmlInclude(typeof(VirtualVmxnet3))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualVmxnet : VirtualEthernetCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualVmxnet2 : VirtualVmxnet
    {
    }

    [XmlInclude(typeof(VirtualVmxnet3Vrdma))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualVmxnet3 : VirtualVmxnet
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualVmxnet3Vrdma : VirtualVmxnet3
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualFloppy : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualKeyboard : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineVMCIDevice : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineVMIROM : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineVideoCard : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualNVDIMM : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIPassthrough : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualParallelPort : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPointingDevice : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPrecisionClock : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSCSIPassthrough : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPort : VirtualDevice
    {
    }

    [XmlInclude(typeof(VirtualEnsoniq1371))]
    [XmlInclude(typeof(VirtualHdAudioCard))]
    [XmlInclude(typeof(VirtualSoundBlaster16))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSoundCard : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEnsoniq1371 : VirtualSoundCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualHdAudioCard : VirtualSoundCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSoundBlaster16 : VirtualSoundCard
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualTPM : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSB : VirtualDevice
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualWDT : VirtualDevice
    {
    }

    [XmlInclude(typeof(VirtualDeviceDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualDeviceFileBackingInfo))]
    [XmlInclude(typeof(VirtualDevicePipeBackingInfo))]
    [XmlInclude(typeof(VirtualDeviceRemoteDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualDeviceURIBackingInfo))]
    [XmlInclude(typeof(VirtualEthernetCardDistributedVirtualPortBackingInfo))]
    [XmlInclude(typeof(VirtualEthernetCardOpaqueNetworkBackingInfo))]
    [XmlInclude(typeof(VirtualPCIPassthroughPluginBackingInfo))]
    [XmlInclude(typeof(VirtualPrecisionClockSystemClockBackingInfo))]
    [XmlInclude(typeof(VirtualSerialPortThinPrintBackingInfo))]
    [XmlInclude(typeof(VirtualSriovEthernetCardSriovBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDeviceBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualCdromAtapiBackingInfo))]
    [XmlInclude(typeof(VirtualCdromPassthroughBackingInfo))]
    [XmlInclude(typeof(VirtualDiskRawDiskVer2BackingInfo))]
    [XmlInclude(typeof(VirtualEthernetCardLegacyNetworkBackingInfo))]
    [XmlInclude(typeof(VirtualEthernetCardNetworkBackingInfo))]
    [XmlInclude(typeof(VirtualFloppyDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualPCIPassthroughDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualPCIPassthroughDynamicBackingInfo))]
    [XmlInclude(typeof(VirtualParallelPortDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualPointingDeviceDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualSCSIPassthroughDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualSerialPortDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualSoundCardDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualUSBRemoteHostBackingInfo))]
    [XmlInclude(typeof(VirtualUSBUSBBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDeviceDeviceBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdromAtapiBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdromPassthroughBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualDiskPartitionedRawDiskVer2BackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskRawDiskVer2BackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskPartitionedRawDiskVer2BackingInfo : VirtualDiskRawDiskVer2BackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEthernetCardLegacyNetworkBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEthernetCardNetworkBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualFloppyDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIPassthroughDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIPassthroughDynamicBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualParallelPortDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPointingDeviceDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSCSIPassthroughDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPortDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSoundCardDeviceBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSBRemoteHostBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSBUSBBackingInfo : VirtualDeviceDeviceBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualCdromIsoBackingInfo))]
    [XmlInclude(typeof(VirtualDiskFlatVer1BackingInfo))]
    [XmlInclude(typeof(VirtualDiskFlatVer2BackingInfo))]
    [XmlInclude(typeof(VirtualDiskLocalPMemBackingInfo))]
    [XmlInclude(typeof(VirtualDiskRawDiskMappingVer1BackingInfo))]
    [XmlInclude(typeof(VirtualDiskSeSparseBackingInfo))]
    [XmlInclude(typeof(VirtualDiskSparseVer1BackingInfo))]
    [XmlInclude(typeof(VirtualDiskSparseVer2BackingInfo))]
    [XmlInclude(typeof(VirtualFloppyImageBackingInfo))]
    [XmlInclude(typeof(VirtualNVDIMMBackingInfo))]
    [XmlInclude(typeof(VirtualParallelPortFileBackingInfo))]
    [XmlInclude(typeof(VirtualSerialPortFileBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDeviceFileBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdromIsoBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskFlatVer1BackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskFlatVer2BackingInfo : VirtualDeviceFileBackingInfo
    {
        public bool thinProvisioned;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskLocalPMemBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskRawDiskMappingVer1BackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskSeSparseBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskSparseVer1BackingInfo : VirtualDeviceFileBackingInfo
    {
        public long spaceUsedInKB;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDiskSparseVer2BackingInfo : VirtualDeviceFileBackingInfo
    {
        public long spaceUsedInKB;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualFloppyImageBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualNVDIMMBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualParallelPortFileBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPortFileBackingInfo : VirtualDeviceFileBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualSerialPortPipeBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDevicePipeBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPortPipeBackingInfo : VirtualDevicePipeBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualCdromRemoteAtapiBackingInfo))]
    [XmlInclude(typeof(VirtualCdromRemotePassthroughBackingInfo))]
    [XmlInclude(typeof(VirtualFloppyRemoteDeviceBackingInfo))]
    [XmlInclude(typeof(VirtualUSBRemoteClientBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDeviceRemoteDeviceBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdromRemoteAtapiBackingInfo : VirtualDeviceRemoteDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualCdromRemotePassthroughBackingInfo : VirtualDeviceRemoteDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualFloppyRemoteDeviceBackingInfo : VirtualDeviceRemoteDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualUSBRemoteClientBackingInfo : VirtualDeviceRemoteDeviceBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualSerialPortURIBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualDeviceURIBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPortURIBackingInfo : VirtualDeviceURIBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEthernetCardDistributedVirtualPortBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualEthernetCardOpaqueNetworkBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlInclude(typeof(VirtualPCIPassthroughVmiopBackingInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIPassthroughPluginBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPCIPassthroughVmiopBackingInfo : VirtualPCIPassthroughPluginBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualPrecisionClockSystemClockBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSerialPortThinPrintBackingInfo : VirtualDeviceBackingInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualSriovEthernetCardSriovBackingInfo : VirtualDeviceBackingInfo
    {
    }
}
