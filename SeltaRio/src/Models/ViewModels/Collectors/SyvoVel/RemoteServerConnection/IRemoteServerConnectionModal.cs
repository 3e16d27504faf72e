/*
 * Contract for a modal window that also carries the address of an added server as a settable
 * string.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection
{
    public interface IRemoteServerConnectionModal : IModalWindow
    {
        string AddedServerAddress { get; set; }
    }
}
