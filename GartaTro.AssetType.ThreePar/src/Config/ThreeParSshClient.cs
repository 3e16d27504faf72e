/*
 * SSH.NET client that also implements IThreeParSshClient, so code can depend on the interface and
 * tests can supply a fake.
 */
using GartaTro.AssetType.ThreePar.Contracts;
using Renci.SshNet;
using System.Text;

namespace GartaTro.AssetType.ThreePar.Config
{
    public class ThreeParSshClient : SshClient, IThreeParSshClient
    {
        public ThreeParSshClient(ConnectionInfo connectionInfo) : base(connectionInfo) { }

        /// <summary>
        /// Explicit interface members that pass straight to the inherited SshClient.CreateCommand
        /// overloads.
        /// </summary>
        SshCommand IThreeParSshClient.CreateCommand(string commandText) => CreateCommand(commandText);
        SshCommand IThreeParSshClient.CreateCommand(string commandText, Encoding encoding) => CreateCommand(commandText, encoding);
    }
}
