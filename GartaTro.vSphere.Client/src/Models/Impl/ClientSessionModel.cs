/*
 * Opens and closes sessions on the management server and reads values back from the session object
 * it creates. Login builds a port for the hostname, fetches the service content, signs in through
 * its session manager, then takes the SOAP session cookie from the channel's cookie container. All
 * of this is kept in one ClientSession. Every other method takes the IClientSession interface but
 * casts it to ClientSession, so it only works with sessions returned by Login. The same object
 * also carries a performance counter cache.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Security;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Facades;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class ClientSessionModel : IClientSessionModel
    {
        private readonly IVimPortTypeFactory _vimPortTypeFactory;
        private readonly IServiceContentFacade _serviceContentFacade;
        private readonly IUserSessionFacade _userSessionFacade;
        private readonly ILogger<ClientSessionModel> _logger;

        public ClientSessionModel(IVimPortTypeFactory vimPortTypeFactory, IServiceContentFacade serviceContentFacade, IUserSessionFacade userSessionFacade, ILogger<ClientSessionModel> logger)
        {
            _vimPortTypeFactory = vimPortTypeFactory;
            _serviceContentFacade = serviceContentFacade;
            _userSessionFacade = userSessionFacade;
            _logger = logger;
        }

        public async Task<ClientSession> Login(string hostname, string username, SecureString password)
        {
            _logger.LogDebug("Starting vSphere session login");
            // The port and service content must come first, because the sign-in call needs the
            // session manager reference held in the service content.
            var vimPort = _vimPortTypeFactory.Create(hostname);
            var serviceContent = await _serviceContentFacade.Get(vimPort);
            // The about section can be null; in that case the version is not logged and login goes
            // on.
            if (serviceContent.about != null)
            {
                _logger.LogInformation(
                    $"Connecting to VCenter {hostname} having version: {serviceContent.about.fullName}");
            }
            var userSession = await _userSessionFacade.Login(vimPort, serviceContent.sessionManager, username, password, null);

            // Cookies are read only after sign-in, so the container holds the session cookie the
            // server set during login; only cookies for the port's endpoint address are returned.
            var cookies = _vimPortTypeFactory
                .GetInnerChannel(vimPort)
                .GetProperty<IHttpCookieContainerManager>()
                .CookieContainer
                .GetCookies(_vimPortTypeFactory.GetEndpointAddress(vimPort));

            var clientSession = new ClientSession
            {
                Hostname = hostname,
                VimPort = vimPort,
                ServiceContent = serviceContent,
                UserSession = userSession
            };

            // Only the first cookie with this exact name is kept; if none matches,
            // EvteToSoapSession keeps its initial value.
            foreach (Cookie cookie in cookies)
            {
                if (cookie.Name != ClientSession.EvteToSoapSessionCookieName) continue;

                clientSession.EvteToSoapSession = cookie.Value;
                break;
            }

            _logger.LogDebug("vSphere session login completed successfully");

            return clientSession;
        }

        public async Task Logout(DomainObjects.IClientSession session)
        {
            _logger.LogDebug("Starting vSphere session logout");
            // The cast throws InvalidCastException for any IClientSession that is not a
            // ClientSession; logout uses the same port and session manager that Login stored.
            var clientSession = (ClientSession)session;
            await _userSessionFacade.Logout(clientSession.VimPort, clientSession.ServiceContent.sessionManager);
            _logger.LogDebug("vSphere session logout completed successfully");
        }

        public VimPortType GetVimPort(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).VimPort;
        }

        public ServiceContent GetServiceContent(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).ServiceContent;
        }

        public string GetHostname(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).Hostname;
        }

        public UserSession GetUserSession(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).UserSession;
        }

        public string GetEvteToSoapSession(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).EvteToSoapSession;
        }

        /// <summary>
        /// Returns the dictionary last stored by CachePerformanceCounters on this session, keyed
        /// first by statistics type and then by a string.
        /// </summary>
        public System.Collections.Generic.Dictionary<DomainObjects.PerfStatisticsType, System.Collections.Generic.Dictionary<string, DomainObjects.PerfCounterInfo>> GetPerformanceCountersCache(DomainObjects.IClientSession session)
        {
            return ((ClientSession)session).PerformanceCounters;
        }

        /// <summary>
        /// Replaces the whole cached dictionary instead of merging with any earlier one.
        /// </summary>
        public void CachePerformanceCounters(DomainObjects.IClientSession session, System.Collections.Generic.Dictionary<DomainObjects.PerfStatisticsType, System.Collections.Generic.Dictionary<string, DomainObjects.PerfCounterInfo>> counters)
        {
            ((ClientSession)session).PerformanceCounters = counters;
        }
    }
}
