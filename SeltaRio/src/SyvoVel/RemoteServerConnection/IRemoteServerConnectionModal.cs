/*
 * Returns the address the user added and the protocol chosen for communicating with it.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    public interface IRemoteServerConnectionModal : IModalWindow
    {
        string AddedServerAddress { get; set; }
        TargetProtocol CommunicationProtocol { get; set; }
    }
}
