/*
 * Hand-written stand-in for the generated vSAN health SOAP proxy (namespace "urn:vsan"), which did
 * not survive: the service contract and client with the three operations this library calls, as
 * WCF contracts in XmlSerializer format, and the members it reads or sends.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace GartaTro.vSphere.vSan.Proxy
{
    [ServiceContract(Namespace = "urn:vsan", ConfigurationName = "GartaTro.vSphere.vSan.Proxy.VsanhealthPortType")]
    public interface VsanhealthPortType
    {
        [OperationContract(Action = "urn:vsan/7.0", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<VsanQuerySpaceUsageResponse> VsanQuerySpaceUsageAsync(VsanQuerySpaceUsageRequest request);

        [OperationContract(Action = "urn:vsan/7.0", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "returnval")]
        Task<VimVsanHostVsanManagedDisksInfo> QueryVsanManagedDisksAsync(ManagedObjectReference _this, ManagedObjectReference host, string vsanDiskType);

        [OperationContract(Action = "urn:vsan/7.0", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<VsanPerfQueryPerfResponse> VsanPerfQueryPerfAsync(VsanPerfQueryPerfRequest request);
    }

    public class VsanhealthPortTypeClient : ClientBase<VsanhealthPortType>, VsanhealthPortType
    {
        public VsanhealthPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public Task<VsanQuerySpaceUsageResponse> VsanQuerySpaceUsageAsync(VsanQuerySpaceUsageRequest request) => Channel.VsanQuerySpaceUsageAsync(request);

        public Task<VimVsanHostVsanManagedDisksInfo> QueryVsanManagedDisksAsync(ManagedObjectReference _this, ManagedObjectReference host, string vsanDiskType) => Channel.QueryVsanManagedDisksAsync(_this, host, vsanDiskType);

        public Task<VsanPerfQueryPerfResponse> VsanPerfQueryPerfAsync(VsanPerfQueryPerfRequest request) => Channel.VsanPerfQueryPerfAsync(request);
    }

    [MessageContract(WrapperName = "VsanQuerySpaceUsage", WrapperNamespace = "urn:vsan", IsWrapped = true)]
    public class VsanQuerySpaceUsageRequest
    {
        [MessageBodyMember(Namespace = "urn:vsan", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vsan", Order = 1)]
        public ManagedObjectReference cluster;
    }

    [MessageContract(WrapperName = "VsanQuerySpaceUsageResponse", WrapperNamespace = "urn:vsan", IsWrapped = true)]
    public class VsanQuerySpaceUsageResponse
    {
        [MessageBodyMember(Namespace = "urn:vsan", Order = 0)]
        public VsanSpaceUsage returnval;
    }

    [MessageContract(WrapperName = "VsanPerfQueryPerf", WrapperNamespace = "urn:vsan", IsWrapped = true)]
    public class VsanPerfQueryPerfRequest
    {
        [MessageBodyMember(Namespace = "urn:vsan", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vsan", Order = 1)]
        [XmlElement("querySpecs")]
        public VsanPerfQuerySpec[] querySpecs;

        [MessageBodyMember(Namespace = "urn:vsan", Order = 2)]
        public ManagedObjectReference cluster;
    }

    [MessageContract(WrapperName = "VsanPerfQueryPerfResponse", WrapperNamespace = "urn:vsan", IsWrapped = true)]
    public class VsanPerfQueryPerfResponse
    {
        [MessageBodyMember(Namespace = "urn:vsan", Order = 0)]
        [XmlElement("returnval")]
        public VsanPerfEntityMetricCSV[] returnval;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class ManagedObjectReference
    {
        [XmlAttribute]
        public string type;

        [XmlText]
        public string Value;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VsanSpaceUsage
    {
        public long totalCapacityB;

        public long freeCapacityB;

        [XmlIgnore]
        public bool freeCapacityBSpecified;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VimVsanHostVsanManagedDisksInfo
    {
        [XmlElement("storagePools")]
        public VimVsanHostStoragePoolInfo[] storagePools;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VimVsanHostStoragePoolInfo
    {
        [XmlElement("storagePoolDisks")]
        public VimVsanHostStoragePoolDiskInfo[] storagePoolDisks;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VimVsanHostStoragePoolDiskInfo
    {
        public HostScsiDisk disk;
    }

    [XmlInclude(typeof(HostScsiDisk))]
    [XmlType(Namespace = "urn:vsan")]
    public class ScsiLun
    {
        public string canonicalName;
        public string displayName;
        public string lunType;
        public string vendor;
        public string model;

        public int scsiLevel;

        [XmlIgnore]
        public bool scsiLevelSpecified;

        public string vStorageSupport;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class HostScsiDisk : ScsiLun
    {
        public HostDiskDimensionsLba capacity;

        public bool ssd;

        [XmlIgnore]
        public bool ssdSpecified;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class HostDiskDimensionsLba
    {
        public int blockSize;
        public long block;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VsanPerfQuerySpec
    {
        public string entityRefId;

        public DateTime startTime;

        [XmlIgnore]
        public bool startTimeSpecified;

        public DateTime endTime;

        [XmlIgnore]
        public bool endTimeSpecified;

        [XmlElement("labels")]
        public string[] labels;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VsanPerfEntityMetricCSV
    {
        public string entityRefId;
        public string sampleInfo;

        [XmlElement("value")]
        public VsanPerfMetricSeriesCSV[] value;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VsanPerfMetricSeriesCSV
    {
        public VsanPerfMetricId metricId;
        public string values;
    }

    [XmlType(Namespace = "urn:vsan")]
    public class VsanPerfMetricId
    {
        public string label;
    }
}
