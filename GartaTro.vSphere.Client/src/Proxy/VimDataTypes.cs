/*
 * Hand-written stand-in for the data types of the generated vim25 SOAP proxy: the members this
 * library reads or sends, in schema order. A property value (DynamicProperty.val) comes back as the
 * concrete class named by its xsi:type, and "ArrayOfX" values as X[], through the XmlInclude list on
 * DynamicProperty. Derived types whose members nothing reads stay empty; they are there so that a
 * reply naming them can be read.
 */
using System;
using System.Xml.Serialization;

namespace GartaTro.vSphere.Proxy
{
    [XmlType(Namespace = "urn:vim25")]
    public class ManagedObjectReference
    {
        [XmlAttribute]
        public string type;

        [XmlText]
        public string Value;
    }

    #region Session and service content

    [XmlType(Namespace = "urn:vim25")]
    public class ServiceContent
    {
        public ManagedObjectReference rootFolder;
        public ManagedObjectReference propertyCollector;
        public ManagedObjectReference viewManager;
        public AboutInfo about;
        public ManagedObjectReference sessionManager;
        public ManagedObjectReference perfManager;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class AboutInfo
    {
        public string fullName;
        public string version;
        public string apiType;
        public string instanceUuid;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class UserSession
    {
        public string key;
        public string userName;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class InvalidLogin
    {
    }

    #endregion

    #region Property collector

    [XmlType(Namespace = "urn:vim25")]
    public class PropertyFilterSpec
    {
        [XmlElement("propSet")]
        public PropertySpec[] propSet;

        [XmlElement("objectSet")]
        public ObjectSpec[] objectSet;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PropertySpec
    {
        public string type;

        public bool all;

        [XmlIgnore]
        public bool allSpecified;

        [XmlElement("pathSet")]
        public string[] pathSet;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class ObjectSpec
    {
        public ManagedObjectReference obj;

        public bool skip;

        [XmlElement("selectSet")]
        public SelectionSpec[] selectSet;
    }

    [XmlInclude(typeof(TraversalSpec))]
    [XmlType(Namespace = "urn:vim25")]
    public class SelectionSpec
    {
        public string name;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class TraversalSpec : SelectionSpec
    {
        public string type;
        public string path;
        public bool skip;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class RetrieveOptions
    {
        public int maxObjects;

        [XmlIgnore]
        public bool maxObjectsSpecified;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class RetrieveResult
    {
        public string token;

        [XmlElement("objects")]
        public ObjectContent[] objects;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class ObjectContent
    {
        public ManagedObjectReference obj;

        [XmlElement("propSet")]
        public DynamicProperty[] propSet;
    }

    [XmlType(Namespace = "urn:vim25")]
    [XmlInclude(typeof(ManagedEntityStatus))]
    [XmlInclude(typeof(ManagedObjectReference[]))]
    [XmlInclude(typeof(ClusterConfigInfoEx))]
    [XmlInclude(typeof(DatastoreSummary))]
    [XmlInclude(typeof(DatastoreInfo))]
    [XmlInclude(typeof(DatastoreHostMount[]))]
    [XmlInclude(typeof(HostConfigInfo))]
    [XmlInclude(typeof(HostHardwareInfo))]
    [XmlInclude(typeof(HostListSummary))]
    [XmlInclude(typeof(HostRuntimeInfo))]
    [XmlInclude(typeof(VirtualMachineConfigInfo))]
    [XmlInclude(typeof(VirtualMachineSummary))]
    [XmlInclude(typeof(GuestInfo))]
    [XmlInclude(typeof(VirtualMachineRuntimeInfo))]
    [XmlInclude(typeof(VirtualMachineFileLayoutEx))]
    [XmlInclude(typeof(CustomFieldDef[]))]
    [XmlInclude(typeof(CustomFieldValue[]))]
    [XmlInclude(typeof(PerfCounterInfo[]))]
    public class DynamicProperty
    {
        public string name;
        public object val;
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum ManagedEntityStatus
    {
        gray,
        green,
        yellow,
        red
    }

    [XmlType(Namespace = "urn:vim25")]
    public class CustomFieldDef
    {
        public int key;
        public string name;
    }

    [XmlInclude(typeof(CustomFieldStringValue))]
    [XmlType(Namespace = "urn:vim25")]
    public class CustomFieldValue
    {
        public int key;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class CustomFieldStringValue : CustomFieldValue
    {
        public string value;
    }

    #endregion

    #region Licensing and performance

    [XmlType(Namespace = "urn:vim25")]
    public class LicenseAssignmentManagerLicenseAssignment
    {
        public string entityId;
        public LicenseManagerLicenseInfo assignedLicense;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class LicenseManagerLicenseInfo
    {
        public string licenseKey;
        public string name;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfProviderSummary
    {
        public ManagedObjectReference entity;
        public int refreshRate;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfQuerySpec
    {
        public ManagedObjectReference entity;

        public int maxSample;

        [XmlIgnore]
        public bool maxSampleSpecified;

        [XmlElement("metricId")]
        public PerfMetricId[] metricId;

        public int intervalId;

        [XmlIgnore]
        public bool intervalIdSpecified;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfMetricId
    {
        public int counterId;
        public string instance;
    }

    [XmlInclude(typeof(PerfEntityMetric))]
    [XmlInclude(typeof(PerfEntityMetricCSV))]
    [XmlType(Namespace = "urn:vim25")]
    public class PerfEntityMetricBase
    {
        public ManagedObjectReference entity;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfEntityMetric : PerfEntityMetricBase
    {
        [XmlElement("sampleInfo")]
        public PerfSampleInfo[] sampleInfo;

        [XmlElement("value")]
        public PerfMetricSeries[] value;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfEntityMetricCSV : PerfEntityMetricBase
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfSampleInfo
    {
        public DateTime timestamp;
        public int interval;
    }

    [XmlInclude(typeof(PerfMetricIntSeries))]
    [XmlInclude(typeof(PerfMetricSeriesCSV))]
    [XmlType(Namespace = "urn:vim25")]
    public class PerfMetricSeries
    {
        public PerfMetricId id;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfMetricIntSeries : PerfMetricSeries
    {
        [XmlElement("value")]
        public long[] value;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfMetricSeriesCSV : PerfMetricSeries
    {
        public string value;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PerfCounterInfo
    {
        public int key;
        public ElementDescription nameInfo;
        public ElementDescription groupInfo;
        public PerfSummaryType rollupType;
        public PerfStatsType statsType;
    }

    [XmlInclude(typeof(ExtendedElementDescription))]
    [XmlType(Namespace = "urn:vim25")]
    public class ElementDescription
    {
        public string key;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class ExtendedElementDescription : ElementDescription
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum PerfSummaryType
    {
        average,
        maximum,
        minimum,
        latest,
        summation,
        none
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum PerfStatsType
    {
        absolute,
        delta,
        rate
    }

    #endregion

    #region Cluster

    [XmlType(Namespace = "urn:vim25")]
    public class ClusterConfigInfoEx
    {
        public VsanClusterConfigInfo vsanConfigInfo;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanClusterConfigInfo
    {
        public bool enabled;

        [XmlIgnore]
        public bool enabledSpecified;
    }

    #endregion

    #region Datastore

    [XmlType(Namespace = "urn:vim25")]
    public class DatastoreSummary
    {
        public ManagedObjectReference datastore;
        public string url;
        public long capacity;
        public bool accessible;

        public bool multipleHostAccess;

        [XmlIgnore]
        public bool multipleHostAccessSpecified;

        public string type;
    }

    [XmlInclude(typeof(LocalDatastoreInfo))]
    [XmlInclude(typeof(NasDatastoreInfo))]
    [XmlInclude(typeof(PMemDatastoreInfo))]
    [XmlInclude(typeof(VmfsDatastoreInfo))]
    [XmlInclude(typeof(VsanDatastoreInfo))]
    [XmlInclude(typeof(VvolDatastoreInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class DatastoreInfo
    {
        public string name;
        public long freeSpace;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class LocalDatastoreInfo : DatastoreInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PMemDatastoreInfo : DatastoreInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanDatastoreInfo : DatastoreInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class NasDatastoreInfo : DatastoreInfo
    {
        public HostNasVolume nas;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostNasVolume
    {
        public string remoteHost;
        public string remotePath;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VmfsDatastoreInfo : DatastoreInfo
    {
        public HostVmfsVolume vmfs;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostVmfsVolume
    {
        [XmlElement("extent")]
        public HostScsiDiskPartition[] extent;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostScsiDiskPartition
    {
        public string diskName;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VvolDatastoreInfo : DatastoreInfo
    {
        public HostVvolVolume vvolDS;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostVvolVolume
    {
        [XmlElement("hostPE")]
        public VVolHostPE[] hostPE;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VVolHostPE
    {
        [XmlElement("protocolEndpoint")]
        public HostProtocolEndpoint[] protocolEndpoint;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostProtocolEndpoint
    {
        public string peType;
        public string type;
        public string uuid;
        public string deviceId;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class DatastoreHostMount
    {
        public ManagedObjectReference key;
    }

    #endregion

    #region Host

    [XmlType(Namespace = "urn:vim25")]
    public class HostConfigInfo
    {
        public ManagedObjectReference host;
        public AboutInfo product;
        public HostStorageDeviceInfo storageDevice;
        public HostNetworkInfo network;
        public VsanHostConfigInfo vsanHostConfig;

        [XmlElement("graphicsInfo")]
        public HostGraphicsInfo[] graphicsInfo;

        public HostAuthenticationManagerInfo authenticationManagerInfo;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostStorageDeviceInfo
    {
        [XmlElement("scsiLun")]
        public ScsiLun[] scsiLun;
    }

    [XmlInclude(typeof(HostScsiDisk))]
    [XmlType(Namespace = "urn:vim25")]
    public class ScsiLun
    {
        public string canonicalName;
        public string displayName;
        public string lunType;
        public string vendor;
        public string model;
        public int scsiLevel;
        public string vStorageSupport;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostScsiDisk : ScsiLun
    {
        public HostDiskDimensionsLba capacity;

        public bool ssd;

        [XmlIgnore]
        public bool ssdSpecified;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostDiskDimensionsLba
    {
        public int blockSize;
        public long block;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostNetworkInfo
    {
        [XmlElement("pnic")]
        public PhysicalNic[] pnic;

        [XmlElement("vnic")]
        public HostVirtualNic[] vnic;

        [XmlElement("netStackInstance")]
        public HostNetStackInstance[] netStackInstance;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PhysicalNic
    {
        public string device;
        public string pci;
        public PhysicalNicLinkInfo linkSpeed;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class PhysicalNicLinkInfo
    {
        public int speedMb;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostVirtualNic
    {
        public HostVirtualNicSpec spec;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostVirtualNicSpec
    {
        public HostIpConfig ip;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostIpConfig
    {
        public string ipAddress;
        public HostIpConfigIpV6AddressConfiguration ipV6Config;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostIpConfigIpV6AddressConfiguration
    {
        [XmlElement("ipV6Address")]
        public HostIpConfigIpV6Address[] ipV6Address;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostIpConfigIpV6Address
    {
        public string ipAddress;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostNetStackInstance
    {
        public string key;
        public HostDnsConfig dnsConfig;
    }

    [XmlInclude(typeof(HostDnsConfigSpec))]
    [XmlType(Namespace = "urn:vim25")]
    public class HostDnsConfig
    {
        public string hostName;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostDnsConfigSpec : HostDnsConfig
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanHostConfigInfo
    {
        public VsanHostConfigInfoStorageInfo storageInfo;
        public VsanHostConfigInfoClusterInfo clusterInfo;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanHostConfigInfoClusterInfo
    {
        public string nodeUuid;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanHostConfigInfoStorageInfo
    {
        [XmlElement("diskMapping")]
        public VsanHostDiskMapping[] diskMapping;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VsanHostDiskMapping
    {
        public HostScsiDisk ssd;

        [XmlElement("nonSsd")]
        public HostScsiDisk[] nonSsd;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostGraphicsInfo
    {
        public string deviceName;
        public string vendorName;
        public string pciId;
        public string graphicsType;
        public string vgpuMode;
        public long memorySizeInKB;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostAuthenticationManagerInfo
    {
        [XmlElement("authConfig")]
        public HostAuthenticationStoreInfo[] authConfig;
    }

    [XmlInclude(typeof(HostDirectoryStoreInfo))]
    [XmlInclude(typeof(HostLocalAuthenticationInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class HostAuthenticationStoreInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostLocalAuthenticationInfo : HostAuthenticationStoreInfo
    {
    }

    [XmlInclude(typeof(HostActiveDirectoryInfo))]
    [XmlType(Namespace = "urn:vim25")]
    public class HostDirectoryStoreInfo : HostAuthenticationStoreInfo
    {
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostActiveDirectoryInfo : HostDirectoryStoreInfo
    {
        public string joinedDomain;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostHardwareInfo
    {
        public HostSystemInfo systemInfo;
        public HostCpuInfo cpuInfo;
        public long memorySize;

        [XmlElement("pciDevice")]
        public HostPciDevice[] pciDevice;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostSystemInfo
    {
        public string vendor;
        public string model;

        [XmlElement("otherIdentifyingInfo")]
        public HostSystemIdentificationInfo[] otherIdentifyingInfo;

        public string serialNumber;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostSystemIdentificationInfo
    {
        public string identifierValue;
        public ElementDescription identifierType;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostCpuInfo
    {
        public short numCpuCores;
        public short numCpuThreads;
        public long hz;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostPciDevice
    {
        public string id;
        public short classId;
        public string vendorName;
        public string deviceName;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostListSummary
    {
        public HostHardwareSummary hardware;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostHardwareSummary
    {
        public string cpuModel;
        public short numCpuPkgs;
        public int numNics;
        public int numHBAs;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class HostRuntimeInfo
    {
        public HostSystemConnectionState connectionState;
        public DateTime bootTime;
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum HostSystemConnectionState
    {
        connected,
        notResponding,
        disconnected
    }

    #endregion

    #region Virtual machine

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineConfigInfo
    {
        public DateTime createDate;
        public string name;
        public string uuid;
        public string instanceUuid;
        public string guestFullName;
        public VirtualHardware hardware;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualHardware
    {
        public int numCPU;

        public int numCoresPerSocket;

        [XmlIgnore]
        public bool numCoresPerSocketSpecified;

        public int memoryMB;

        [XmlElement("device")]
        public VirtualDevice[] device;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineSummary
    {
        public ManagedObjectReference vm;
        public VirtualMachineConfigSummary config;
        public VirtualMachineStorageSummary storage;
        public VirtualMachineQuickStats quickStats;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineConfigSummary
    {
        public bool template;

        public int numEthernetCards;

        [XmlIgnore]
        public bool numEthernetCardsSpecified;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineStorageSummary
    {
        public long unshared;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineQuickStats
    {
        public int guestMemoryUsage;
        public int hostMemoryUsage;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class GuestInfo
    {
        public string toolsVersionStatus2;
        public string toolsVersion;
        public string guestFamily;
        public string guestFullName;
        public string hostName;

        [XmlElement("net")]
        public GuestNicInfo[] net;

        [XmlElement("disk")]
        public GuestDiskInfo[] disk;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class GuestNicInfo
    {
        public string network;

        [XmlElement("ipAddress")]
        public string[] ipAddress;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class GuestDiskInfo
    {
        public string diskPath;
        public long capacity;
        public long freeSpace;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineRuntimeInfo
    {
        public VirtualMachineConnectionState connectionState;
        public VirtualMachinePowerState powerState;
        public DateTime bootTime;
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum VirtualMachineConnectionState
    {
        connected,
        disconnected,
        orphaned,
        inaccessible,
        invalid
    }

    [XmlType(Namespace = "urn:vim25")]
    public enum VirtualMachinePowerState
    {
        poweredOff,
        poweredOn,
        suspended
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineFileLayoutEx
    {
        [XmlElement("file")]
        public VirtualMachineFileLayoutExFileInfo[] file;

        [XmlElement("disk")]
        public VirtualMachineFileLayoutExDiskLayout[] disk;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineFileLayoutExFileInfo
    {
        public int key;
        public long size;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineFileLayoutExDiskLayout
    {
        public int key;

        [XmlElement("chain")]
        public VirtualMachineFileLayoutExDiskUnit[] chain;
    }

    [XmlType(Namespace = "urn:vim25")]
    public class VirtualMachineFileLayoutExDiskUnit
    {
        [XmlElement("fileKey")]
        public int[] fileKey;
    }

    #endregion
}
