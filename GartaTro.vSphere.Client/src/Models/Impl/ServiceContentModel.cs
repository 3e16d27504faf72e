/*
 * Produces the server's product information (version, full name, API type and instance identifier)
 * by one of two paths. The session path reads service content through the session model. The
 * address path builds a new port through the factory, asks the facade for service content and
 * returns null when no about data comes back. Both paths hand the proxy data to one static mapper
 * that builds the domain type.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Facades;
using GartaTro.vSphere.Proxy;
using Microsoft.Extensions.Logging;
using AboutInfo = GartaTro.vSphere.Client.DomainObjects.AboutInfo;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class ServiceContentModel : IServiceContentModel
    {
        /// <summary>
        /// Used only by the address overload, which has no session to read service content from.
        /// </summary>
        private readonly IServiceContentFacade _serviceContentFacade;
        private readonly IVimPortTypeFactory _vimPortTypeFactory;
        private readonly IClientSessionModel _clientSessionModel;

        public ServiceContentModel(IServiceContentFacade serviceContentFacade, IVimPortTypeFactory vimPortTypeFactory, IClientSessionModel clientSessionModel)
        {
            _serviceContentFacade = serviceContentFacade;
            _vimPortTypeFactory = vimPortTypeFactory;
            _clientSessionModel = clientSessionModel;
        }

        /// <summary>
        /// Get about info for existing session
        /// </summary>
        /// <param name="session">Client session</param>
        /// <returns></returns>
        public AboutInfo GetAboutInfo(IClientSession session)
        {
            // The session model supplies the service content, and its about data goes straight to
            // the mapper without a null check.
            var serviceContentResult = _clientSessionModel.GetServiceContent(session);
            return TranslateAboutInfo(serviceContentResult.about);
        }

        /// <summary>
        /// Get about info for existing server
        /// </summary>
        /// <param name="serverAddress">Server address</param>
        /// <returns></returns>
        public async Task<AboutInfo> GetAboutInfo(string serverAddress)
        {
            // A port is created on every call from the address alone, so no login or session is
            // needed before asking for service content.
            var vimPortType = _vimPortTypeFactory.Create(serverAddress);
            var serviceContentResult = await _serviceContentFacade.Get(vimPortType);
            var serverAboutInfo = serviceContentResult?.about;
            // A null facade result or a null about member both give null rather than an empty info
            // object.
            return serverAboutInfo == null ? null : TranslateAboutInfo(serverAboutInfo);
        }

        /// <summary>
        /// Copies four fields one to one into the domain type; the caller passes a non-null proxy
        /// info.
        /// </summary>
        private static AboutInfo TranslateAboutInfo(Proxy.AboutInfo aboutInfo)
        {
            return new AboutInfo
            {
                Version = aboutInfo.version,
                FullName = aboutInfo.fullName,
                ApiType = aboutInfo.apiType,
                InstanceUuid = aboutInfo.instanceUuid
            };
        }
    }
}
