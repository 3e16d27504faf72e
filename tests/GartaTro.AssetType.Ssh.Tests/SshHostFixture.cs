using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Xunit;

namespace GartaTro.AssetType.Ssh.Tests
{
    /// <summary>
    /// The SSH stand-in (openssh-server, GARTATRO_SSH_* settings) with the fixture tools of
    /// Fixtures/tools (kubectl, nvidia-smi, powermt) copied to the test user's home and put first on the
    /// PATH of its ssh commands (~/.bashrc, which bash reads for commands run by sshd); removed at
    /// the end. Also one collector session that discovers the SSH asset type by its assembly.
    /// </summary>
    public sealed class SshHostFixture : IDisposable
    {
        private const string Folder = ".gartatro-ssh-tests";
        private const string PathLine = "[ -d \"$HOME/" + Folder + "/tools\" ] && PATH=\"$HOME/" + Folder + "/tools:$PATH\" # " + Folder;

        public string Host { get; } = Setting("GARTATRO_SSH_HOST");
        public ushort Port { get; } = ushort.Parse(Setting("GARTATRO_SSH_PORT"));
        public string User { get; } = Setting("GARTATRO_SSH_USER");
        public string Password { get; } = Setting("GARTATRO_SSH_PASSWORD");
        public CollectorSession Session { get; } = new CollectorSession(null);

        public SshHostFixture()
        {
            using var sftp = new SftpClient(Host, Port, User, Password);
            sftp.Connect();
            Upload(sftp, Path.Combine(AppContext.BaseDirectory, "Fixtures"), Folder);
            sftp.Disconnect();
            Run($"chmod +x ~/{Folder}/tools/*; grep -q '# {Folder}' ~/.bashrc || sed -i '1i {PathLine}' ~/.bashrc");
        }

        public JObject Config(string elevation = "none", bool kubernetes = false, bool apps = false, string password = null) => new JObject
        {
            ["Host"] = Host,
            ["Port"] = Port,
            ["SshUsername"] = User,
            ["SshPassword"] = password ?? Password,
            ["ElevationMethod"] = elevation,
            ["IncludeKubernetes"] = kubernetes,
            ["IncludeInstalledApps"] = apps
        };

        public Task<IAssetAdaptor> Connect(JObject config) =>
            Session.MakeAssetConnection("SSH", config, new Progress<double>(), CancellationToken.None);

        public void Dispose()
        {
            Run($"sed -i '/# {Folder}$/d' ~/.bashrc; rm -rf ~/{Folder}");
        }

        public void Run(string command)
        {
            using var ssh = new SshClient(Host, Port, User, Password);
            ssh.Connect();
            ssh.RunCommand(command);
            ssh.Disconnect();
        }

        private static void Upload(SftpClient sftp, string localDir, string remoteDir)
        {
            if (!sftp.Exists(remoteDir))
                sftp.CreateDirectory(remoteDir);
            foreach (var file in Directory.GetFiles(localDir))
            {
                using var stream = File.OpenRead(file);
                sftp.UploadFile(stream, remoteDir + "/" + Path.GetFileName(file), true);
            }
            foreach (var dir in Directory.GetDirectories(localDir))
                Upload(sftp, dir, remoteDir + "/" + Path.GetFileName(dir));
        }

        private static string Setting(string name) =>
            Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: source .ci/env.sh");
    }

    [CollectionDefinition("ssh host")]
    public class SshHostCollection : ICollectionFixture<SshHostFixture>
    {
    }
}
