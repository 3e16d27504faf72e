/*
 * The small set of SSH client operations the collector uses, kept as an interface so a fake client
 * can replace it.
 */
using Renci.SshNet;
using System;
using System.Text;

namespace GartaTro.AssetType.ThreePar.Contracts
{
    public interface IThreeParSshClient : IDisposable
    {
        bool IsConnected { get; }
        SshCommand CreateCommand(string commandText);
        SshCommand CreateCommand(string commandText, Encoding encoding);
        void Connect();
        void Disconnect();
    }
}
