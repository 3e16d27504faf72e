namespace GartaTro.SyvoVel.CollectorApiService {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ValdafenPortTypeClient : System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>, GartaTro.SyvoVel.CollectorApiService.ValdafenPortType {
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate onBeginNegotiateProtocolDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate onEndNegotiateProtocolDelegate;
        
        private System.Threading.SendOrPostCallback onNegotiateProtocolCompletedDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate onBeginStartCollectorRunSessionDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate onEndStartCollectorRunSessionDelegate;
        
        private System.Threading.SendOrPostCallback onStartCollectorRunSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate onBeginEndCollectorRunSessionDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate onEndEndCollectorRunSessionDelegate;
        
        private System.Threading.SendOrPostCallback onEndCollectorRunSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate onBeginCollectorRunSessionDataDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate onEndCollectorRunSessionDataDelegate;
        
        private System.Threading.SendOrPostCallback onCollectorRunSessionDataCompletedDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate onBeginGetCollectorInfoDelegate;
        
        private System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate onEndGetCollectorInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetCollectorInfoCompletedDelegate;

        public ValdafenPortTypeClient() {
        }
        
#if NETFRAMEWORK
        // Endpoints named in an app.config exist only on .NET Framework; on .NET the client is made
        // from a Binding and an EndpointAddress (the last constructor).
        public ValdafenPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ValdafenPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ValdafenPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
#endif
        
        public ValdafenPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<NegotiateProtocolCompletedEventArgs> NegotiateProtocolCompleted;
        
        public event System.EventHandler<StartCollectorRunSessionCompletedEventArgs> StartCollectorRunSessionCompleted;
        
        public event System.EventHandler<EndCollectorRunSessionCompletedEventArgs> EndCollectorRunSessionCompleted;
        
        public event System.EventHandler<CollectorRunSessionDataCompletedEventArgs> CollectorRunSessionDataCompleted;
        
        public event System.EventHandler<GetCollectorInfoCompletedEventArgs> GetCollectorInfoCompleted;

        public NegotiateProtocolResponse NegotiateProtocol(NegotiateProtocolRequest request) {
            return base.Channel.NegotiateProtocol(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginNegotiateProtocol(NegotiateProtocolRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginNegotiateProtocol(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public NegotiateProtocolResponse EndNegotiateProtocol(System.IAsyncResult result) {
            return base.Channel.EndNegotiateProtocol(result);
        }
        
        private System.IAsyncResult OnBeginNegotiateProtocol(object[] inValues, System.AsyncCallback callback, object asyncState) {
            NegotiateProtocolRequest inValue = ((NegotiateProtocolRequest)(inValues[0]));
            return this.BeginNegotiateProtocol(inValue, callback, asyncState);
        }
        
        private object[] OnEndNegotiateProtocol(System.IAsyncResult result) {
            NegotiateProtocolResponse retVal = this.EndNegotiateProtocol(result);
            return new object[] {
                    retVal};
        }
        
        private void OnNegotiateProtocolCompleted(object state) {
            if ((this.NegotiateProtocolCompleted != null)) {
                System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs)(state));
                this.NegotiateProtocolCompleted(this, new NegotiateProtocolCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void NegotiateProtocolAsync(NegotiateProtocolRequest request) {
            this.NegotiateProtocolAsync(request, null);
        }
        
        public void NegotiateProtocolAsync(NegotiateProtocolRequest request, object userState) {
            if ((this.onBeginNegotiateProtocolDelegate == null)) {
                this.onBeginNegotiateProtocolDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate(this.OnBeginNegotiateProtocol);
            }
            if ((this.onEndNegotiateProtocolDelegate == null)) {
                this.onEndNegotiateProtocolDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate(this.OnEndNegotiateProtocol);
            }
            if ((this.onNegotiateProtocolCompletedDelegate == null)) {
                this.onNegotiateProtocolCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnNegotiateProtocolCompleted);
            }
            base.InvokeAsync(this.onBeginNegotiateProtocolDelegate, new object[] {
                        request}, this.onEndNegotiateProtocolDelegate, this.onNegotiateProtocolCompletedDelegate, userState);
        }
        
        public StartCollectorRunSessionResponse StartCollectorRunSession(StartCollectorRunSessionRequest request) {
            return base.Channel.StartCollectorRunSession(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginStartCollectorRunSession(StartCollectorRunSessionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginStartCollectorRunSession(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public StartCollectorRunSessionResponse EndStartCollectorRunSession(System.IAsyncResult result) {
            return base.Channel.EndStartCollectorRunSession(result);
        }
        
        private System.IAsyncResult OnBeginStartCollectorRunSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            StartCollectorRunSessionRequest inValue = ((StartCollectorRunSessionRequest)(inValues[0]));
            return this.BeginStartCollectorRunSession(inValue, callback, asyncState);
        }
        
        private object[] OnEndStartCollectorRunSession(System.IAsyncResult result) {
            StartCollectorRunSessionResponse retVal = this.EndStartCollectorRunSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnStartCollectorRunSessionCompleted(object state) {
            if ((this.StartCollectorRunSessionCompleted != null)) {
                System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs)(state));
                this.StartCollectorRunSessionCompleted(this, new StartCollectorRunSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void StartCollectorRunSessionAsync(StartCollectorRunSessionRequest request) {
            this.StartCollectorRunSessionAsync(request, null);
        }
        
        public void StartCollectorRunSessionAsync(StartCollectorRunSessionRequest request, object userState) {
            if ((this.onBeginStartCollectorRunSessionDelegate == null)) {
                this.onBeginStartCollectorRunSessionDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate(this.OnBeginStartCollectorRunSession);
            }
            if ((this.onEndStartCollectorRunSessionDelegate == null)) {
                this.onEndStartCollectorRunSessionDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate(this.OnEndStartCollectorRunSession);
            }
            if ((this.onStartCollectorRunSessionCompletedDelegate == null)) {
                this.onStartCollectorRunSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnStartCollectorRunSessionCompleted);
            }
            base.InvokeAsync(this.onBeginStartCollectorRunSessionDelegate, new object[] {
                        request}, this.onEndStartCollectorRunSessionDelegate, this.onStartCollectorRunSessionCompletedDelegate, userState);
        }
        
        public EndCollectorRunSessionResponse EndCollectorRunSession(EndCollectorRunSessionRequest request) {
            return base.Channel.EndCollectorRunSession(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginEndCollectorRunSession(EndCollectorRunSessionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginEndCollectorRunSession(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public EndCollectorRunSessionResponse EndEndCollectorRunSession(System.IAsyncResult result) {
            return base.Channel.EndEndCollectorRunSession(result);
        }
        
        private System.IAsyncResult OnBeginEndCollectorRunSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            EndCollectorRunSessionRequest inValue = ((EndCollectorRunSessionRequest)(inValues[0]));
            return this.BeginEndCollectorRunSession(inValue, callback, asyncState);
        }
        
        private object[] OnEndEndCollectorRunSession(System.IAsyncResult result) {
            EndCollectorRunSessionResponse retVal = this.EndEndCollectorRunSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnEndCollectorRunSessionCompleted(object state) {
            if ((this.EndCollectorRunSessionCompleted != null)) {
                System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs)(state));
                this.EndCollectorRunSessionCompleted(this, new EndCollectorRunSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void EndCollectorRunSessionAsync(EndCollectorRunSessionRequest request) {
            this.EndCollectorRunSessionAsync(request, null);
        }
        
        public void EndCollectorRunSessionAsync(EndCollectorRunSessionRequest request, object userState) {
            if ((this.onBeginEndCollectorRunSessionDelegate == null)) {
                this.onBeginEndCollectorRunSessionDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate(this.OnBeginEndCollectorRunSession);
            }
            if ((this.onEndEndCollectorRunSessionDelegate == null)) {
                this.onEndEndCollectorRunSessionDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate(this.OnEndEndCollectorRunSession);
            }
            if ((this.onEndCollectorRunSessionCompletedDelegate == null)) {
                this.onEndCollectorRunSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnEndCollectorRunSessionCompleted);
            }
            base.InvokeAsync(this.onBeginEndCollectorRunSessionDelegate, new object[] {
                        request}, this.onEndEndCollectorRunSessionDelegate, this.onEndCollectorRunSessionCompletedDelegate, userState);
        }
        
        public CollectorRunSessionDataResponse CollectorRunSessionData(CollectorRunSessionDataRequest request) {
            return base.Channel.CollectorRunSessionData(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCollectorRunSessionData(CollectorRunSessionDataRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCollectorRunSessionData(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public CollectorRunSessionDataResponse EndCollectorRunSessionData(System.IAsyncResult result) {
            return base.Channel.EndCollectorRunSessionData(result);
        }
        
        private System.IAsyncResult OnBeginCollectorRunSessionData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CollectorRunSessionDataRequest inValue = ((CollectorRunSessionDataRequest)(inValues[0]));
            return this.BeginCollectorRunSessionData(inValue, callback, asyncState);
        }
        
        private object[] OnEndCollectorRunSessionData(System.IAsyncResult result) {
            CollectorRunSessionDataResponse retVal = this.EndCollectorRunSessionData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCollectorRunSessionDataCompleted(object state) {
            if ((this.CollectorRunSessionDataCompleted != null)) {
                System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs)(state));
                this.CollectorRunSessionDataCompleted(this, new CollectorRunSessionDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CollectorRunSessionDataAsync(CollectorRunSessionDataRequest request) {
            this.CollectorRunSessionDataAsync(request, null);
        }
        
        public void CollectorRunSessionDataAsync(CollectorRunSessionDataRequest request, object userState) {
            if ((this.onBeginCollectorRunSessionDataDelegate == null)) {
                this.onBeginCollectorRunSessionDataDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate(this.OnBeginCollectorRunSessionData);
            }
            if ((this.onEndCollectorRunSessionDataDelegate == null)) {
                this.onEndCollectorRunSessionDataDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate(this.OnEndCollectorRunSessionData);
            }
            if ((this.onCollectorRunSessionDataCompletedDelegate == null)) {
                this.onCollectorRunSessionDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCollectorRunSessionDataCompleted);
            }
            base.InvokeAsync(this.onBeginCollectorRunSessionDataDelegate, new object[] {
                        request}, this.onEndCollectorRunSessionDataDelegate, this.onCollectorRunSessionDataCompletedDelegate, userState);
        }
        
        public GetCollectorInfoResponse GetCollectorInfo(GetCollectorInfoRequest request) {
            return base.Channel.GetCollectorInfo(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCollectorInfo(GetCollectorInfoRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCollectorInfo(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetCollectorInfoResponse EndGetCollectorInfo(System.IAsyncResult result) {
            return base.Channel.EndGetCollectorInfo(result);
        }
        
        private System.IAsyncResult OnBeginGetCollectorInfo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            GetCollectorInfoRequest inValue = ((GetCollectorInfoRequest)(inValues[0]));
            return this.BeginGetCollectorInfo(inValue, callback, asyncState);
        }
        
        private object[] OnEndGetCollectorInfo(System.IAsyncResult result) {
            GetCollectorInfoResponse retVal = this.EndGetCollectorInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCollectorInfoCompleted(object state) {
            if ((this.GetCollectorInfoCompleted != null)) {
                System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.InvokeAsyncCompletedEventArgs)(state));
                this.GetCollectorInfoCompleted(this, new GetCollectorInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCollectorInfoAsync(GetCollectorInfoRequest request) {
            this.GetCollectorInfoAsync(request, null);
        }
        
        public void GetCollectorInfoAsync(GetCollectorInfoRequest request, object userState) {
            if ((this.onBeginGetCollectorInfoDelegate == null)) {
                this.onBeginGetCollectorInfoDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.BeginOperationDelegate(this.OnBeginGetCollectorInfo);
            }
            if ((this.onEndGetCollectorInfoDelegate == null)) {
                this.onEndGetCollectorInfoDelegate = new System.ServiceModel.ClientBase<GartaTro.SyvoVel.CollectorApiService.ValdafenPortType>.EndOperationDelegate(this.OnEndGetCollectorInfo);
            }
            if ((this.onGetCollectorInfoCompletedDelegate == null)) {
                this.onGetCollectorInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCollectorInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetCollectorInfoDelegate, new object[] {
                        request}, this.onEndGetCollectorInfoDelegate, this.onGetCollectorInfoCompletedDelegate, userState);
        }
    }
}
