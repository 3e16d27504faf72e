/*
 * Holds the state of one logged-in connection: the server hostname, the SOAP port, its service
 * content and the user session. It also keeps a session cookie value and the performance counters,
 * grouped by statistics type and then keyed by string.
 */
using System.Collections.Generic;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.DomainObjects.Impl;

public class ClientSession : IClientSession
{
    /// <summary>
    /// The cookie name under which EvteToSoapSession is sent; VsanhealthPortTypeFactory uses it to
    /// carry this session to the vSAN endpoint.
    /// </summary>
    public const string EvteToSoapSessionCookieName = "vmware_soap_session";

    public string Hostname
    {
        get;
        set;
    }

    public VimPortType VimPort
    {
        get;
        set;
    }

    public ServiceContent ServiceContent
    {
        get;
        set;
    }

    public UserSession UserSession
    {
        get;
        set;
    }

    public string EvteToSoapSession
    {
        get;
        set;
    }

    public Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> PerformanceCounters
    {
        get;
        set;
    }
}
