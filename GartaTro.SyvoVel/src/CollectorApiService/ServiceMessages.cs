/*
 * The service reference's request/response messages, completed-event arguments, faults and data
 * types that ValdafenPortType, its client and the SyvoVel models use, with the members they use, in
 * the generated form of ProtocolVersionType/RuntimeFaultFault.
 */
namespace GartaTro.SyvoVel.CollectorApiService
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    /// <summary>Asks the service which protocol version to use.</summary>
    [MessageContract(IsWrapped=true, WrapperName="NegotiateProtocol", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class NegotiateProtocolRequest
    {
        public NegotiateProtocolRequest()
        {
        }
    }

    /// <summary>The service's protocol answer.</summary>
    [MessageContract(IsWrapped=true, WrapperName="NegotiateProtocolResponse", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class NegotiateProtocolResponse
    {
        public NegotiateProtocolResponse()
        {
        }
    }

    /// <summary>Opens a collector run session.</summary>
    [MessageContract(IsWrapped=true, WrapperName="StartCollectorRunSession", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class StartCollectorRunSessionRequest
    {
        /// <summary>When the collector run started (CollectorApiFacade.StartCollectorRunSession).</summary>
        [MessageBodyMember(Namespace="http://collector-api.example/collectorsvr", Order=0)]
        public DateTime startTime;

        public StartCollectorRunSessionRequest()
        {
        }
    }

    /// <summary>The id of the opened collector run session.</summary>
    [MessageContract(IsWrapped=true, WrapperName="StartCollectorRunSessionResponse", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class StartCollectorRunSessionResponse
    {
        [MessageBodyMember(Namespace="http://collector-api.example/collectorsvr", Order=0)]
        public string crsid;

        public StartCollectorRunSessionResponse()
        {
        }
    }

    /// <summary>Sends one checkpoint of data of a collector run session.</summary>
    [MessageContract(IsWrapped=false)]
    public partial class CollectorRunSessionDataRequest
    {
        [MessageBodyMember(Namespace="http://collector-api.example/collectorsvr", Order=0)]
        public CollectorRunSessionData CollectorRunSessionData;

        public CollectorRunSessionDataRequest()
        {
        }
    }

    /// <summary>Acknowledges a checkpoint.</summary>
    [MessageContract(IsWrapped=true, WrapperName="CollectorRunSessionDataResponse", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class CollectorRunSessionDataResponse
    {

        public CollectorRunSessionDataResponse()
        {
        }
    }

    /// <summary>Closes a collector run session.</summary>
    [MessageContract(IsWrapped=false)]
    public partial class EndCollectorRunSessionRequest
    {
        [MessageBodyMember(Namespace="http://collector-api.example/collectorsvr", Order=0)]
        public EndCollectorRunSession EndCollectorRunSession;

        public EndCollectorRunSessionRequest()
        {
        }
    }

    /// <summary>Acknowledges the end of a session.</summary>
    [MessageContract(IsWrapped=true, WrapperName="EndCollectorRunSessionResponse", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class EndCollectorRunSessionResponse
    {

        public EndCollectorRunSessionResponse()
        {
        }
    }

    /// <summary>Asks the service about this collector.</summary>
    [MessageContract(IsWrapped=true, WrapperName="GetCollectorInfo", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class GetCollectorInfoRequest
    {

        public GetCollectorInfoRequest()
        {
        }
    }

    /// <summary>The service's answer about this collector.</summary>
    [MessageContract(IsWrapped=true, WrapperName="GetCollectorInfoResponse", WrapperNamespace="http://collector-api.example/collectorsvr")]
    public partial class GetCollectorInfoResponse
    {

        public GetCollectorInfoResponse()
        {
        }
    }

    /// <summary>Result of the event-based NegotiateProtocol call.</summary>
    public partial class NegotiateProtocolCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public NegotiateProtocolCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public NegotiateProtocolResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((NegotiateProtocolResponse)(this.results[0]));
            }
        }
    }

    /// <summary>Result of the event-based StartCollectorRunSession call.</summary>
    public partial class StartCollectorRunSessionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public StartCollectorRunSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public StartCollectorRunSessionResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((StartCollectorRunSessionResponse)(this.results[0]));
            }
        }
    }

    /// <summary>Result of the event-based EndCollectorRunSession call.</summary>
    public partial class EndCollectorRunSessionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public EndCollectorRunSessionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public EndCollectorRunSessionResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((EndCollectorRunSessionResponse)(this.results[0]));
            }
        }
    }

    /// <summary>Result of the event-based CollectorRunSessionData call.</summary>
    public partial class CollectorRunSessionDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public CollectorRunSessionDataCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public CollectorRunSessionDataResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((CollectorRunSessionDataResponse)(this.results[0]));
            }
        }
    }

    /// <summary>Result of the event-based GetCollectorInfo call.</summary>
    public partial class GetCollectorInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetCollectorInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public GetCollectorInfoResponse Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((GetCollectorInfoResponse)(this.results[0]));
            }
        }
    }

    /// <summary>Fault: the offered protocol is no longer supported.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class ObsoleteProtocolFaultFault
    {
    }

    /// <summary>Fault: the session id is not (or no longer) valid.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class InvalidCollectorRunSessionIdFaultFault
    {
    }

    /// <summary>Body of the end-session request.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class EndCollectorRunSession
    {
        [XmlAttribute()]
        public string crsid { get; set; }
        [XmlElement(Order=1)]
        public bool UserClosed { get; set; }
    }

    /// <summary>One checkpoint of a session: inventory or performance data.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class CollectorRunSessionData
    {
        [XmlAttribute()]
        public uint checkpoint { get; set; }
        [XmlAttribute()]
        public string crsid { get; set; }
        [XmlElement(Order=2)]
        public ValdafenDataType Data { get; set; }
    }

    /// <summary>Inventory (DiscoveryComplete) or performance records (server s, disk d, network n).</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class ValdafenDataType
    {
        [XmlElement(Order=0)]
        public DiscoveryCompleteType DiscoveryComplete { get; set; }
        [XmlElement(Order=1)]
        public ServerPerformanceRecordType[] s { get; set; }
        [XmlElement(Order=2)]
        public DiskPerformanceRecordType[] d { get; set; }
        [XmlElement(Order=3)]
        public NetworkInterfacePerformanceRecordType[] n { get; set; }
    }

    /// <summary>The inventory of a collector run.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class DiscoveryCompleteType
    {
        [XmlAttribute()]
        public DateTime timestamp { get; set; }
        [XmlAttribute()]
        public int utcOffsetMinutes { get; set; }
        [XmlAttribute()]
        public int durationHours { get; set; }
        [XmlAttribute()]
        public int durationMinutes { get; set; }
        [XmlAttribute()]
        public string collectorRunName { get; set; }
        [XmlAttribute()]
        public string projectName { get; set; }
        [XmlElement(Order=6)]
        public ServerType[] Server { get; set; }
    }

    /// <summary>One server of the inventory.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class ServerType
    {
        [XmlAttribute()]
        public int id { get; set; }
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public string os { get; set; }
        [XmlAttribute()]
        public string domain { get; set; }
        [XmlAttribute()]
        public string model { get; set; }
        [XmlAttribute()]
        public string manufacturer { get; set; }
        [XmlAttribute()]
        public string serviceTag { get; set; }
        [XmlAttribute()]
        public string cluster { get; set; }
        [XmlAttribute()]
        public string cpu { get; set; }
        [XmlAttribute()]
        public double clockSpeedGHz { get; set; }
        [XmlAttribute()]
        public int cores { get; set; }
        [XmlAttribute()]
        public int sockets { get; set; }
        [XmlAttribute()]
        public double physMemKBs { get; set; }
        [XmlAttribute()]
        public int net100Mb { get; set; }
        [XmlAttribute()]
        public int net1Gb { get; set; }
        [XmlAttribute()]
        public int net10Gb { get; set; }
        [XmlAttribute()]
        public int gvmcount { get; set; }
        [XmlAttribute()]
        public int hostedBy { get; set; }
        [XmlAttribute()]
        public bool hostsVMs { get; set; }
        [XmlAttribute()]
        public bool virtualServer { get; set; }
        [XmlAttribute()]
        public bool nosupsatcore { get; set; }
        [XmlAttribute()]
        public bool nosupsplitlatency { get; set; }
        [XmlAttribute()]
        public bool nosupqueuedepth { get; set; }
        [XmlElement(Order=23)]
        public InstalledAppType[] App { get; set; }
        [XmlElement(Order=24)]
        public DiskType[] Disk { get; set; }
        [XmlElement(Order=25)]
        public NetworkInterfaceType[] Net { get; set; }
        [XmlElement(Order=26)]
        public RunningProcessType[] Process { get; set; }
        [XmlElement(Order=27)]
        public KeyValueType[] Custom { get; set; }
    }

    /// <summary>An installed application.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class InstalledAppType
    {
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public string version { get; set; }
    }

    /// <summary>A disk of a server.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class DiskType
    {
        [XmlAttribute()]
        public int id { get; set; }
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public string vendor { get; set; }
        [XmlAttribute()]
        public string serialNumber { get; set; }
        [XmlAttribute()]
        public int clusterId { get; set; }
        [XmlAttribute()]
        public ulong blocksUsed { get; set; }
        [XmlAttribute()]
        public ulong blocks { get; set; }
        [XmlAttribute()]
        public ulong blockSize { get; set; }
        [XmlAttribute()]
        public string wwn { get; set; }
        [XmlAttribute()]
        public string hba { get; set; }
    }

    /// <summary>A network interface of a server; speed in megabits.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class NetworkInterfaceType
    {
        [XmlAttribute()]
        public int id { get; set; }
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public long speed { get; set; }
    }

    /// <summary>A running process of a server.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class RunningProcessType
    {
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public int cpu { get; set; }
        [XmlAttribute()]
        public long r { get; set; }
        [XmlAttribute()]
        public long w { get; set; }
        [XmlAttribute()]
        public int pf { get; set; }
        [XmlAttribute()]
        public long mem { get; set; }
    }

    /// <summary>A custom server property.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class KeyValueType
    {
        [XmlAttribute()]
        public string name { get; set; }
        [XmlAttribute()]
        public string value { get; set; }
    }

    /// <summary>A server performance sample.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class ServerPerformanceRecordType
    {
        [XmlAttribute()]
        public int mac { get; set; }
        [XmlAttribute()]
        public double cpu { get; set; }
        [XmlAttribute()]
        public long fm { get; set; }
        [XmlAttribute()]
        public uint pfs { get; set; }
        [XmlAttribute()]
        public uint sc { get; set; }
        [XmlAttribute()]
        public DateTime ts { get; set; }
    }

    /// <summary>A disk performance sample.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class DiskPerformanceRecordType
    {
        [XmlAttribute()]
        public int dev { get; set; }
        [XmlAttribute()]
        public double rbps { get; set; }
        [XmlAttribute()]
        public double wbps { get; set; }
        [XmlAttribute()]
        public double ri { get; set; }
        [XmlAttribute()]
        public double wi { get; set; }
        [XmlAttribute()]
        public double rz { get; set; }
        [XmlAttribute()]
        public double wz { get; set; }
        [XmlAttribute()]
        public double rl { get; set; }
        [XmlAttribute()]
        public double wl { get; set; }
        [XmlAttribute()]
        public double qd { get; set; }
        [XmlAttribute()]
        public DateTime ts { get; set; }
    }

    /// <summary>A network interface performance sample.</summary>
    [Serializable]
    [XmlType(Namespace="http://collector-api.example/collectorsvr")]
    public partial class NetworkInterfacePerformanceRecordType
    {
        [XmlAttribute()]
        public int id { get; set; }
        [XmlAttribute()]
        public double rx { get; set; }
        [XmlAttribute()]
        public double tx { get; set; }
        [XmlAttribute()]
        public DateTime ts { get; set; }
    }
}
