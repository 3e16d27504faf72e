/*
 * Wraps a discovered server for display: copies its name and operating system into a
 * ServerLineItem, shows "Unknown OS" when no system is known, and keeps the server's communication
 * protocol.
 */
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    public class ServerViewModel
    {
        public ServerViewModel(Server server)
        {
            Server = new ServerLineItem
            {
                Name = server.Name,
                OperatingSystem = (server.OperatingSystem ?? "Unknown OS")
            };
            CommunicationProtocol = server.RemoteCredential.CommunicationProtocol;
        }

        public ServerLineItem Server { get; set; }
        public CommunicationProtocol CommunicationProtocol { get; set; }
    }
}
