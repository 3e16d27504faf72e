/*
 * Owns login and logout, and the per-session state that later calls need: the service port,
 * service content, hostname, user session and SOAP session string. It also holds a per-session
 * cache of performance counters, grouped first by statistics type and then keyed by name. Callers
 * fill this cache through CachePerformanceCounters and read it back with
 * GetPerformanceCountersCache.
 */
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Proxy;
using PerfCounterInfo = GartaTro.vSphere.Client.DomainObjects.PerfCounterInfo;

namespace GartaTro.vSphere.Client.Models
{
    public interface IClientSessionModel
    {
        Task<ClientSession> Login(string hostname, string username, SecureString password);
        Task Logout(IClientSession session);
        VimPortType GetVimPort(IClientSession session);
        ServiceContent GetServiceContent(IClientSession session);
        string GetHostname(IClientSession session);
        UserSession GetUserSession(IClientSession session);
        string GetEvteToSoapSession(IClientSession session);
        Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> GetPerformanceCountersCache(IClientSession session);
        void CachePerformanceCounters(IClientSession session, Dictionary<PerfStatisticsType, Dictionary<string, PerfCounterInfo>> counters);
    }
}
