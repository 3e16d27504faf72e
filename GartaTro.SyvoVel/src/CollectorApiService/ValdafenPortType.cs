namespace GartaTro.SyvoVel.CollectorApiService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://collector-api.example/collectorsvr", ConfigurationName="CollectorApiService.ValdafenPortType")]
    public interface ValdafenPortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://collector-api.example/collectorsvr/ValdafenPortType/NegotiateProtocolRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/NegotiateProtocolResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RuntimeFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="RuntimeFaultFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ObsoleteProtocolFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="ObsoleteProtocolFaultFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        NegotiateProtocolResponse NegotiateProtocol(NegotiateProtocolRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://collector-api.example/collectorsvr/ValdafenPortType/NegotiateProtocolRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/NegotiateProtocolResponse")]
        System.IAsyncResult BeginNegotiateProtocol(NegotiateProtocolRequest request, System.AsyncCallback callback, object asyncState);
        
        NegotiateProtocolResponse EndNegotiateProtocol(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://collector-api.example/collectorsvr/ValdafenPortType/StartCollectorRunSessionRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/StartCollectorRunSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RuntimeFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="RuntimeFaultFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartCollectorRunSessionResponse StartCollectorRunSession(StartCollectorRunSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://collector-api.example/collectorsvr/ValdafenPortType/StartCollectorRunSessionRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/StartCollectorRunSessionResponse")]
        System.IAsyncResult BeginStartCollectorRunSession(StartCollectorRunSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        StartCollectorRunSessionResponse EndStartCollectorRunSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://collector-api.example/collectorsvr/ValdafenPortType/EndCollectorRunSessionRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/EndCollectorRunSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RuntimeFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="RuntimeFaultFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCollectorRunSessionIdFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="InvalidCollectorRunSessionIdFaultFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EndCollectorRunSessionResponse EndCollectorRunSession(EndCollectorRunSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://collector-api.example/collectorsvr/ValdafenPortType/EndCollectorRunSessionRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/EndCollectorRunSessionResponse")]
        System.IAsyncResult BeginEndCollectorRunSession(EndCollectorRunSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        EndCollectorRunSessionResponse EndEndCollectorRunSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://collector-api.example/collectorsvr/ValdafenPortType/CollectorRunSessionDataRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/CollectorRunSessionDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RuntimeFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="RuntimeFaultFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCollectorRunSessionIdFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="InvalidCollectorRunSessionIdFaultFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CollectorRunSessionDataResponse CollectorRunSessionData(CollectorRunSessionDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://collector-api.example/collectorsvr/ValdafenPortType/CollectorRunSessionDataRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/CollectorRunSessionDataResponse")]
        System.IAsyncResult BeginCollectorRunSessionData(CollectorRunSessionDataRequest request, System.AsyncCallback callback, object asyncState);
        
        CollectorRunSessionDataResponse EndCollectorRunSessionData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://collector-api.example/collectorsvr/ValdafenPortType/GetCollectorInfoRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/GetCollectorInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(RuntimeFaultFault), Action="http://www.w3.org/2005/08/addressing/soap/fault", Name="RuntimeFaultFault")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCollectorInfoResponse GetCollectorInfo(GetCollectorInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://collector-api.example/collectorsvr/ValdafenPortType/GetCollectorInfoRequest", ReplyAction="http://collector-api.example/collectorsvr/ValdafenPortType/GetCollectorInfoResponse")]
        System.IAsyncResult BeginGetCollectorInfo(GetCollectorInfoRequest request, System.AsyncCallback callback, object asyncState);
        
        GetCollectorInfoResponse EndGetCollectorInfo(System.IAsyncResult result);
    }
}
