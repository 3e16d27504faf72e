/*
 * SSH.NET client that also implements IStorwizeSshClient, so code can depend on the interface and
 * tests can supply a fake.
 */
using GartaTro.AssetType.Storwize.Contracts;
using Renci.SshNet;
using System.Text;

namespace GartaTro.AssetType.Storwize.Config
{
    public class StorwizeSshClient : SshClient, IStorwizeSshClient
    {
        public StorwizeSshClient(ConnectionInfo connectionInfo) : base(connectionInfo) { }

        SshCommand IStorwizeSshClient.CreateCommand(string commandText) => CreateCommand(commandText);
        SshCommand IStorwizeSshClient.CreateCommand(string commandText, Encoding encoding) => CreateCommand(commandText, encoding);
    }
}
