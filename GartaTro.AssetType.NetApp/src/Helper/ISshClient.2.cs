/*
 * Describes obtaining and closing an INetAppSshClient, with the client to act on passed in as the
 * argument.
 */
using GartaTro.AssetType.NetApp.Contracts;

namespace GartaTro.AssetType.NetApp.Helper
{
    public interface ISshClient
    {
        INetAppSshClient GetSshClient(INetAppSshClient netAppSshClient);

        void CloseSsh(INetAppSshClient netAppSshClient);
    }
}
