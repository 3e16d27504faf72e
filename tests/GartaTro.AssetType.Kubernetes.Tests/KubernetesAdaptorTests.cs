using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.DataModel;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Kubernetes.Models;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using GartaTro.Consumer.SaveToExcel;
using Newtonsoft.Json.Linq;
using RestStandIn;
using Xunit;

namespace GartaTro.AssetType.Kubernetes.Tests
{
    /// <summary>
    /// The KUBERNETES asset type as the program joins it: the session finds it by its config class, reads the
    /// kubeconfigs the test writes, and gathers from an API server (RestStandIn over https with the list
    /// fixtures of Fixtures/GET) into the file and Excel consumers.
    /// </summary>
    public sealed class KubernetesAdaptorTests : IAsyncLifetime
    {
        private readonly string _work = Directory.CreateTempSubdirectory("k8s-tests").FullName;
        private readonly CollectorSession _session = new CollectorSession(null);
        private readonly ConcurrentBag<(string Cluster, ClusterStatus Status)> _updates = new ConcurrentBag<(string, ClusterStatus)>();
        private StandIn _server;

        public async Task InitializeAsync() =>
            _server = await StandIn.StartAsync("--fixtures", Path.Combine(AppContext.BaseDirectory, "Fixtures"), "--https");

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            Directory.Delete(_work, true);
        }

        private string Server => "https://127.0.0.1:" + _server.Port;
        private string OtherName => "https://localhost:" + _server.Port;

        [Fact]
        public async Task Validate_ListsClustersAndUsersOfEachFileAndWarnsOnUnreadableOnes()
        {
            var adaptor = await Connect(
                ("valid", Kubeconfig((Server, "admin", "token: secret"), (Server, "alice", ClientCertificateData()))),
                ("broken", "clusters: [ {name: a"),
                ("again", Kubeconfig((Server, "bob", "token: other"))),
                ("files", Kubeconfig((OtherName, "carol", "tokenFile: /nowhere/token"))));

            var info = adaptor.Information.ToObject<KubernetesInformation>();

            var cluster = info.Resources["valid"].Clusters.Single();
            Assert.Equal(Server, cluster.ClusterServer);
            Assert.Equal(new[] { ("admin", AuthenticationMethod.BearerToken), ("alice", AuthenticationMethod.X509Certificate) },
                cluster.ClusterUsers.Select(u => (u.Name, u.AuthenticationMethod)));
            Assert.Equal("Error parsing kubeconfig file", info.Resources["broken"].Warnings.Single());
            Assert.Empty(info.Resources["again"].Clusters); // its server was listed by an earlier file
            Assert.Equal(AuthenticationMethod.TokenFile, info.Resources["files"].Clusters.Single().ClusterUsers.Single().AuthenticationMethod);
        }

        [Fact]
        public async Task Gather_TokenAndClientCertificateUsers_WriteInventoriesAndExcelReport()
        {
            var config = Kubeconfig((Server, "reader", "token: secret"), (OtherName, "admin", ClientCertificateData()));

            var files = await GatherToFiles(new[] { config }, Server, OtherName);

            Assert.Equal(2, files.Length);
            foreach (var inventory in files.Select(f => JObject.Parse(File.ReadAllText(f)).ToObject<KubernetesInventory>()))
            {
                Assert.Equal("Success", inventory.Status);
                var node = inventory.Nodes.Single();
                Assert.Equal(("node-1", "172.18.0.2", "Master Node", true), (node.NodeName, node.InternalIp, node.Role, node.IsNodeReady));
                Assert.True(node.HasNetworkUnavailable);
                Assert.Equal((4d, 3.5d, 17179869184d, 3000d), (node.TotalCpu, node.AllocatableCpu, node.TotalMemoryBytes, node.TotalImagesSizeBytes));
                Assert.Equal(1, node.NonTerminatedPods);
                var pod = inventory.PodsAndContainers.Single(p => p.PodName == "web-0");
                Assert.Equal((2, 536870912d), (pod.Containers.Single().CpuLimit, pod.Containers.Single().MemoryLimitBytes));
                Assert.Equal(new[] { "PersistentVolumeClaim", "EmptyDir" }, inventory.Volumes.Select(v => v.VolumeType));
                var claim = inventory.PersistentVolumeClaims.Single();
                Assert.Equal(("web-0", "node-1", 10737418240d), (claim.PodName, claim.NodeName, claim.CapacityBytes));
                Assert.Equal(("csi.example.com", "vol-123", 10737418240d), (inventory.CsiPersistentVolumes.Single().CsiDriver,
                    inventory.CsiPersistentVolumes.Single().VolumeHandle, inventory.CsiPersistentVolumes.Single().CapacityBytes));
                Assert.Equal(("NFS", "nas.example", "data-web-0"), (inventory.NfsPersistentVolumes.Single().VolumeSource,
                    inventory.NfsPersistentVolumes.Single().Server, inventory.CsiPersistentVolumes.Single().Pvc));
                Assert.Equal("web", inventory.StatefulSets.Single().StatefulSetName);
                Assert.Equal(2, inventory.ReplicaSets.Single().NumberOfReplicas);
                Assert.Equal("array-7", inventory.StorageClasses.Single().ArrayId);
                Assert.Equal("pv-csi", inventory.NodeVolumeAttachments.Single().Source);
                Assert.Equal((107374182400d, "fast"), (inventory.CsiDrivers.Single().CapacityBytes, inventory.CsiDrivers.Single().StorageClassName));
                Assert.Equal("data-web-0", inventory.VolumeSnapshots.Single().VolumeSnapshotSource);
                Assert.Equal("snap-h-1", inventory.VolumeSnapshotContents.Single().SnapshotHandle);
            }
            Assert.Equal(new[] { ClusterStatus.Success, ClusterStatus.Success }, _updates.Where(u => u.Status != ClusterStatus.Collecting).Select(u => u.Status));

            var report = Path.Combine(_work, "report.xlsx");
            var excel = await _session.MakeManifestConsumerAsync(new SaveToExcelConfig { Path = _work, Filename = "report.xlsx", AssetType = "Kubernetes" });
            await Gather(new[] { config }, excel, Server);
            await excel.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None);
            using var workbook = SpreadsheetDocument.Open(report, false);
            var sheets = workbook.WorkbookPart.Workbook.Sheets.Elements<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Select(s => s.Name.Value).ToList();
            Assert.Equal("Details", sheets.First());
            Assert.Contains("Nodes", sheets);
            Assert.Contains("PV-NFS", sheets);
            var text = (workbook.WorkbookPart.SharedStringTablePart?.SharedStringTable.InnerText ?? "")
                + string.Concat(workbook.WorkbookPart.WorksheetParts.Select(w => w.Worksheet.InnerText));
            Assert.Contains("node-1", text);
            Assert.Contains("nas.example", text);
        }

        [Fact]
        public async Task Gather_ReadsCredentialsFromTheFilesAUserNames_AndSkipsAClusterWhoseFileIsMissing()
        {
            var token = Path.Combine(_work, "token");
            File.WriteAllText(token, "secret\n");
            var (cert, key) = ClientCertificate();
            File.WriteAllText(Path.Combine(_work, "admin.crt"), cert);
            File.WriteAllText(Path.Combine(_work, "admin.key"), key);
            var missing = Server + "/missing";
            var configs = new[]
            {
                Kubeconfig((Server, "reader", "tokenFile: " + token)),
                Kubeconfig((OtherName, "admin", $"client-certificate: {_work}/admin.crt\n    client-key: {_work}/admin.key")),
                Kubeconfig((missing, "ghost", "tokenFile: " + Path.Combine(_work, "no-such-token")))
            };

            var files = await GatherToFiles(configs, Server, OtherName, missing);

            var inventories = files.Select(f => JObject.Parse(File.ReadAllText(f)).ToObject<KubernetesInventory>()).ToList();
            Assert.Equal(new[] { "Success", "Success", "Error" }, inventories.Select(i => i.Status));
            Assert.Equal(new[] { "reader", "admin" }, inventories.Take(2).Select(i => i.Username));
            Assert.Contains((missing, ClusterStatus.NoUserWithValidAuthMethod), _updates);
        }

        [Fact]
        public async Task Gather_UserTheServerRejects_TriesTheNextUserWithItsOwnCredentials()
        {
            // This server wants an Authorization header: the client certificate user ("admin", tried first) is
            // turned away with 401, the token user must then connect with its own token.
            await using var strict = await StandIn.StartAsync("--fixtures", Path.Combine(AppContext.BaseDirectory, "Fixtures"),
                "--https", "--user", "u", "--password", "p");
            var server = "https://127.0.0.1:" + strict.Port;
            var config = Kubeconfig((server, "reader", "token: secret"), (server, "admin", ClientCertificateData()));

            var inventory = JObject.Parse(File.ReadAllText((await GatherToFiles(new[] { config }, server)).Single())).ToObject<KubernetesInventory>();

            Assert.Equal(("Success", "reader"), (inventory.Status, inventory.Username));
            Assert.Equal("node-1", inventory.Nodes.Single().NodeName);
        }

        [Fact]
        public async Task Gather_StatefulSetListWithoutItems_CollectsTheRestOfTheCluster()
        {
            var fixtures = StandIn.CopyFixtures(Path.Combine(AppContext.BaseDirectory, "Fixtures"), Path.Combine(_work, "no-items"));
            File.WriteAllText(Path.Combine(fixtures, "GET/apis/apps/v1/statefulsets.json"), "{\"kind\":\"StatefulSetList\"}");
            await using var empty = await StandIn.StartAsync("--fixtures", fixtures, "--https");
            var server = "https://127.0.0.1:" + empty.Port;

            var inventory = JObject.Parse(File.ReadAllText((await GatherToFiles(new[] { Kubeconfig((server, "reader", "token: secret")) }, server)).Single())).ToObject<KubernetesInventory>();

            Assert.Equal("Success", inventory.Status);
            Assert.Equal("node-1", inventory.Nodes.Single().NodeName);
            Assert.Empty(inventory.StatefulSets);
        }

        [Theory]
        [InlineData(true, "", "Success")]
        [InlineData(false, "", null)]
        [InlineData(false, "insecure-skip-tls-verify: true", "Success")]
        public async Task Gather_KubeconfigWithoutCa_ChecksTheServerAgainstTheSystemTrustUnlessItSkipsTheCheck(bool systemTrusted, string choice, string status)
        {
            // Without certificate-authority-data the server must be trusted by the machine, as it is for kubectl,
            // unless the kubeconfig's cluster entry itself says to skip the check.
            await using var other = systemTrusted ? null : await StandIn.StartAsync("--fixtures", Path.Combine(AppContext.BaseDirectory, "Fixtures"),
                "--https", "--ca", StandIn.UntrustedCa(Path.Combine(_work, "untrusted-ca")));
            var server = systemTrusted ? Server : "https://127.0.0.1:" + other.Port;
            var config = Regex.Replace(Kubeconfig((server, "reader", "token: secret")), "certificate-authority-data: .*", choice);

            var inventories = (await GatherToFiles(new[] { config }, server)).Select(f => JObject.Parse(File.ReadAllText(f))["Status"].ToString());

            Assert.Equal(status == null ? new string[0] : new[] { status }, inventories);
            if (status == null)
                Assert.Contains((server, ClusterStatus.GenericError), _updates);
        }

        [Fact]
        public void ContainerSheet_ReportsTheMemoryRequestApartFromTheLimit()
        {
            var row = GartaTro.Kubernetes.Utilities.ObjectMapper.Mapper.Map<DataContracts.InventoryReport.SheetContainers>(
                new KubernetesContainer { MemoryLimitBytes = 536870912, MemoryRequestsBytes = 268435456 });
            Assert.Equal((512L, 256L), (row.MemoryLimitMib, row.MemoryRequestsMiB));
        }

        private async Task<IAssetAdaptor> Connect(params (string Id, string Content)[] files) =>
            await _session.MakeAssetConnectionAsync(new KubernetesConfig
            {
                ConfigFiles = files.Select(f => new KubernetesConfigEntry { Id = f.Id, Content = f.Content }).ToList()
            });

        private async Task Gather(string[] kubeconfigs, IManifestConsumer consumer, params string[] clusters)
        {
            var adaptor = await Connect(kubeconfigs.Select((k, i) => ("kubeconfig" + i, k)).ToArray());
            var options = new KubernetesGatherOptions { Clusters = clusters.ToList(), OnClusterUpdate = u => _updates.Add((u.Cluster, u.Status)) };
            await adaptor.GatherAsync(options, consumer, null, CancellationToken.None);
        }

        /// <summary>
        /// Gathers into the file consumer and returns the inventory files it wrote, in their order.
        /// </summary>
        private async Task<string[]> GatherToFiles(string[] kubeconfigs, params string[] clusters)
        {
            var output = Path.Combine(_work, "out");
            var consumer = await _session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await Gather(kubeconfigs, consumer, clusters);
            await consumer.CommitAsync(null, CancellationToken.None);
            return Directory.GetFiles(output, "inventory_*.json", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        /// <summary>
        /// A kubeconfig with one cluster per server (named c0, c1...), the given users and a context tying each
        /// user to its cluster; every cluster names the test CA.
        /// </summary>
        private static string Kubeconfig(params (string Server, string User, string Auth)[] users)
        {
            var servers = users.Select(u => u.Server).Distinct().ToList();
            var ca = Base64(File.ReadAllText(Setting("GARTATRO_TEST_CA_CERT")));
            var yaml = new StringBuilder("apiVersion: v1\nkind: Config\nclusters:\n");
            foreach (var server in servers)
                yaml.Append($"- name: c{servers.IndexOf(server)}\n  cluster:\n    server: {server}\n    certificate-authority-data: {ca}\n");
            yaml.Append("users:\n");
            foreach (var user in users)
                yaml.Append($"- name: {user.User}\n  user:\n    {user.Auth}\n");
            yaml.Append("contexts:\n");
            foreach (var user in users)
                yaml.Append($"- name: {user.User}@c{servers.IndexOf(user.Server)}\n  context:\n    cluster: c{servers.IndexOf(user.Server)}\n    user: {user.User}\n");
            return yaml.ToString();
        }

        private static string ClientCertificateData()
        {
            var (cert, key) = ClientCertificate();
            return $"client-certificate-data: {Base64(cert)}\n    client-key-data: {Base64(key)}";
        }

        /// <summary>
        /// A client certificate signed by the test CA, and its RSA key, both PEM.
        /// </summary>
        private static (string Cert, string Key) ClientCertificate()
        {
            using var ca = X509Certificate2.CreateFromPemFile(Setting("GARTATRO_TEST_CA_CERT"), Setting("GARTATRO_TEST_CA_KEY"));
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=admin, O=system:masters", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var cert = request.Create(ca, ca.NotBefore, DateTimeOffset.UtcNow.AddDays(1), RandomNumberGenerator.GetBytes(8));
            return (cert.ExportCertificatePem(), key.ExportRSAPrivateKeyPem());
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.ASCII.GetBytes(text));

        private static string Setting(string name) =>
            Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: source .ci/env.sh");
    }
}
