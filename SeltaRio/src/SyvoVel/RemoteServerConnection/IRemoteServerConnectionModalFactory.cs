/*
 * Creates the modal for connecting to a remote server through Get.
 */
namespace SeltaRio.SyvoVel.RemoteServerConnection
{
    public interface IRemoteServerConnectionModalFactory
    {
        IRemoteServerConnectionModal Get();
    }
}
