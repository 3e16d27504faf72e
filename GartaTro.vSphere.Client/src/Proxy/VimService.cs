/*
 * Hand-written stand-in for the generated vim25 SOAP proxy (namespace "urn:vim25"), which did not
 * survive: the service contract and client with the operations this library calls, as WCF
 * contracts in XmlSerializer format. Only the members the library reads or sends are declared;
 * the XmlSerializer skips the other elements of a reply. Derived data types are declared so that
 * an xsi:type in a reply maps back to its concrete class (VimDataTypes.cs).
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace GartaTro.vSphere.Proxy
{
    [ServiceContract(Namespace = "urn:vim25", ConfigurationName = "GartaTro.vSphere.Proxy.VimPortType")]
    public interface VimPortType
    {
        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "returnval")]
        Task<ServiceContent> RetrieveServiceContentAsync(ManagedObjectReference _this);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [FaultContract(typeof(InvalidLogin), Action = "urn:vim25/6.5", Name = "InvalidLoginFault")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "returnval")]
        Task<UserSession> LoginAsync(ManagedObjectReference _this, string userName, string password, string locale);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task LogoutAsync(ManagedObjectReference _this);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<CreateContainerViewResponse> CreateContainerViewAsync(CreateContainerViewRequest request);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<RetrievePropertiesExResponse> RetrievePropertiesExAsync(RetrievePropertiesExRequest request);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "returnval")]
        Task<RetrieveResult> ContinueRetrievePropertiesExAsync(ManagedObjectReference _this, string token);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<QueryAssignedLicensesResponse> QueryAssignedLicensesAsync(QueryAssignedLicensesRequest request);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "returnval")]
        Task<PerfProviderSummary> QueryPerfProviderSummaryAsync(ManagedObjectReference _this, ManagedObjectReference entity);

        [OperationContract(Action = "urn:vim25/6.5", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Task<QueryPerfResponse> QueryPerfAsync(QueryPerfRequest request);
    }

    public class VimPortTypeClient : ClientBase<VimPortType>, VimPortType
    {
        public VimPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public Task<ServiceContent> RetrieveServiceContentAsync(ManagedObjectReference _this) => Channel.RetrieveServiceContentAsync(_this);

        public Task<UserSession> LoginAsync(ManagedObjectReference _this, string userName, string password, string locale) => Channel.LoginAsync(_this, userName, password, locale);

        public Task LogoutAsync(ManagedObjectReference _this) => Channel.LogoutAsync(_this);

        public Task<CreateContainerViewResponse> CreateContainerViewAsync(CreateContainerViewRequest request) => Channel.CreateContainerViewAsync(request);

        public Task<RetrievePropertiesExResponse> RetrievePropertiesExAsync(RetrievePropertiesExRequest request) => Channel.RetrievePropertiesExAsync(request);

        public Task<RetrieveResult> ContinueRetrievePropertiesExAsync(ManagedObjectReference _this, string token) => Channel.ContinueRetrievePropertiesExAsync(_this, token);

        public Task<QueryAssignedLicensesResponse> QueryAssignedLicensesAsync(QueryAssignedLicensesRequest request) => Channel.QueryAssignedLicensesAsync(request);

        public Task<PerfProviderSummary> QueryPerfProviderSummaryAsync(ManagedObjectReference _this, ManagedObjectReference entity) => Channel.QueryPerfProviderSummaryAsync(_this, entity);

        public Task<QueryPerfResponse> QueryPerfAsync(QueryPerfRequest request) => Channel.QueryPerfAsync(request);
    }

    [MessageContract(WrapperName = "CreateContainerView", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class CreateContainerViewRequest
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 1)]
        public ManagedObjectReference container;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 2)]
        [XmlElement("type")]
        public string[] type;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 3)]
        public bool recursive;
    }

    [MessageContract(WrapperName = "CreateContainerViewResponse", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class CreateContainerViewResponse
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public ManagedObjectReference returnval;
    }

    [MessageContract(WrapperName = "RetrievePropertiesEx", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class RetrievePropertiesExRequest
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 1)]
        [XmlElement("specSet")]
        public PropertyFilterSpec[] specSet;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 2)]
        public RetrieveOptions options;
    }

    [MessageContract(WrapperName = "RetrievePropertiesExResponse", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class RetrievePropertiesExResponse
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public RetrieveResult returnval;
    }

    [MessageContract(WrapperName = "QueryAssignedLicenses", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class QueryAssignedLicensesRequest
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 1)]
        public string entityId;
    }

    [MessageContract(WrapperName = "QueryAssignedLicensesResponse", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class QueryAssignedLicensesResponse
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        [XmlElement("returnval")]
        public LicenseAssignmentManagerLicenseAssignment[] returnval;
    }

    [MessageContract(WrapperName = "QueryPerf", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class QueryPerfRequest
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        public ManagedObjectReference _this;

        [MessageBodyMember(Namespace = "urn:vim25", Order = 1)]
        [XmlElement("querySpec")]
        public PerfQuerySpec[] querySpec;

        public QueryPerfRequest()
        {
        }

        public QueryPerfRequest(ManagedObjectReference _this, PerfQuerySpec[] querySpec)
        {
            this._this = _this;
            this.querySpec = querySpec;
        }
    }

    [MessageContract(WrapperName = "QueryPerfResponse", WrapperNamespace = "urn:vim25", IsWrapped = true)]
    public class QueryPerfResponse
    {
        [MessageBodyMember(Namespace = "urn:vim25", Order = 0)]
        [XmlElement("returnval")]
        public PerfEntityMetricBase[] returnval;
    }
}
