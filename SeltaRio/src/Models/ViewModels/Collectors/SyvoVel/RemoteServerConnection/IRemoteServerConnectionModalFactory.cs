/*
 * Supplies a remote server connection modal through Get.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RemoteServerConnection
{
    public interface IRemoteServerConnectionModalFactory
    {
        IRemoteServerConnectionModal Get();
    } 
}
