/*
 * Contract that takes an INetAppSshClient and returns one for use, and that closes a given client.
 */
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Contracts;

namespace GartaTro.AssetType.NetApp.Helper
{
    public interface ISshClient
    {
        INetAppSshClient GetSshClient(INetAppSshClient netAppSshClient);

        void CloseSsh(INetAppSshClient netAppSshClient);
    }
}
