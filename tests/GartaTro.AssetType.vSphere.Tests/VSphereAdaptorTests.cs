using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.AssetType.vSphere.Config;
using GartaTro.AssetType.vSphere.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using GartaTro.vSphere.Client.DomainObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.vSphere.Tests
{
    /// <summary>
    /// Each job goes the way GartaTro.RapidDiscovery.Orchestrator drives it: the session finds the
    /// VSPHERE asset type by its assembly, makes the connection from a VSphereConfig and queries
    /// VCenterInformation, here from the vCenter stand-in (its default inventory: DC0, cluster DC0_C0
    /// with three hosts, the standalone host DC0_H0, datastore LocalDS_0 and four virtual machines).
    /// </summary>
    public class VSphereAdaptorTests : IClassFixture<VcsimFixture>
    {
        private readonly VcsimFixture _vcsim;
        private readonly CollectorSession _session = new CollectorSession(new MetaConfiguration());

        public VSphereAdaptorTests(VcsimFixture vcsim)
        {
            _vcsim = vcsim;
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text) secure.AppendChar(c);
            return secure;
        }

        private Task<IAssetAdaptor> Connect(string password, string gatherType = VSphereGatherType.Config, string serverAddress = null)
        {
            Assert.NotNull(_session.GetAssetType("VSPHERE"));
            return _session.MakeAssetConnectionAsync(new VSphereConfig
            {
                ServerAddress = serverAddress ?? _vcsim.ServerAddress,
                Username = VcsimFixture.Username,
                Password = password == null ? null : Secure(password),
                IgnoreServerCertificateErrors = true,
                GatherType = gatherType
            }, null, CancellationToken.None);
        }

        private static async Task<VCenterInformation> Query(IAssetAdaptor adaptor)
        {
            try
            {
                return await adaptor.QueryAsync<VCenterInformation>(new object(), null, CancellationToken.None);
            }
            finally
            {
                ((IDisposable)adaptor).Dispose();
            }
        }

        [Fact]
        public async Task NetworkScan_ReadsAboutInfoWithoutLogin()
        {
            var result = await Query(await Connect(null, VSphereGatherType.NetworkScan));

            Assert.Equal("VirtualCenter", result.ServiceContentAboutInfo.ApiType);
            Assert.Equal("6.5.0", result.ServiceContentAboutInfo.Version);
            Assert.Null(result.Datacenters);
            Assert.Null(result.VirtualMachines);
        }

        [Fact]
        public async Task GatherConfig_WritesTheInventoryThroughTheScript()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vsphere-" + Guid.NewGuid().ToString("N"))).FullName;
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = Path.Combine(dir, "out") } } },
                collect = new[] { new { id = "VSPHERE", config = new { ServerAddress = _vcsim.ServerAddress, Username = VcsimFixture.Username, Password = VcsimFixture.Password, IgnoreServerCertificateErrors = true },
                    gather = new[] { new { type = "config" } } } }
            }));

            await CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector()).RunAsync(null, CancellationToken.None);

            var file = Path.Combine(Directory.GetDirectories(Path.Combine(dir, "out")).Single(), "Collection", "VCenterInformation.json");
            var written = JObject.Parse(File.ReadAllText(file));
            Assert.Equal(new[] { "DC0_C0_RP0_VM0", "DC0_C0_RP0_VM1", "DC0_H0_VM0", "DC0_H0_VM1" },
                written["VirtualMachines"].Select(vm => (string)vm["Name"]).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public async Task Connect_WithUserAndPassword_ReportsServer()
        {
            var adaptor = await Connect(VcsimFixture.Password);
            ((IDisposable)adaptor).Dispose();

            Assert.Equal(_vcsim.ServerAddress, (string)adaptor.Information["ServerAddress"]);
            Assert.StartsWith("VMware vCenter Server", (string)adaptor.Information["ServiceContentAboutInfo"]["FullName"]);
        }

        [Fact]
        public async Task Connect_WithWrongPassword_ThrowsAuthenticationError()
        {
            await Assert.ThrowsAsync<VSphereAuthenticationException>(() => Connect("wrong"));
        }

        [Fact]
        public async Task Connect_WhereNoServerListens_ThrowsServerNotFound()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            await Assert.ThrowsAsync<ServerNotFoundException>(() => Connect(VcsimFixture.Password, serverAddress: $"127.0.0.1:{freePort}"));
        }

        [Fact]
        public async Task Inventory_ListsTheSimulatedVCenter()
        {
            var result = await Query(await Connect(VcsimFixture.Password));

            Assert.Equal("VirtualCenter", result.ServiceContentAboutInfo.ApiType);
            var datacenter = Assert.Single(result.Datacenters);
            Assert.Equal("DC0", datacenter.Name);

            var cluster = Assert.Single(result.ClusterComputeResources);
            Assert.Equal("DC0_C0", cluster.Name);
            Assert.False(cluster.IsVSan);
            Assert.Equal(datacenter.HostFolderManagedObjectId, cluster.ParentFolderManagedObjectId);

            var datastore = Assert.Single(result.Datastores);
            Assert.Equal("LocalDS_0", datastore.Name);
            Assert.Equal(datacenter.DatastoreManagedObjectIds, new[] { datastore.ManagedObjectId });
            Assert.True(datastore.CapacityBytes > 0);

            Assert.Equal(new[] { "DC0_C0_H0", "DC0_C0_H1", "DC0_C0_H2", "DC0_H0" }, result.HostSystems.Select(h => h.Name).OrderBy(n => n));
            Assert.Subset(result.HostSystems.Select(h => h.ManagedObjectId).ToHashSet(), cluster.HostSystemManagedObjectIds.ToHashSet());
            Assert.All(result.HostSystems, host =>
            {
                Assert.Equal("Evaluation Mode", host.AssignedLicenseName);
                Assert.Equal(1024, host.MemoryAllocationReservationMb);
                Assert.Equal(20, host.RefreshRate);
                Assert.Equal("connected", host.ConnectionState);
                Assert.Contains(host.ScsiLun, lun => lun.LunType == "disk" && lun.IsSsd == true && lun.BlocksSize == 512);
            });

            Assert.Equal(4, result.VirtualMachines.Count);
            Assert.Equal(datastore.VirtualMachineManagedIds.OrderBy(id => id), result.VirtualMachines.Select(vm => vm.ManagedObjectId).OrderBy(id => id));
            Assert.Equal(result.HostSystems.SelectMany(h => h.VirtualMachineManagedIds).OrderBy(id => id), result.VirtualMachines.Select(vm => vm.ManagedObjectId).OrderBy(id => id));
            Assert.All(result.VirtualMachines, vm =>
            {
                Assert.True(vm.IsRunning);
                var disk = Assert.Single(vm.Disks);
                Assert.Equal("scsi0:0", disk.VirtualDiskInstanceId);
                Assert.True(disk.CapacityBytes > 0 && disk.UsedBytes == disk.CapacityBytes);
            });

            Assert.Contains(result.Folders, folder => folder.ManagedObjectId == datacenter.HostFolderManagedObjectId
                && folder.ChildManagedObjectReferences.Any(child => child.Type == "ClusterComputeResource" && child.Value == cluster.ManagedObjectId));
        }

        [Fact]
        public async Task Inventory_FlagsBackedUpVirtualMachineFromItsCustomAttribute()
        {
            var vmIds = (await Query(await Connect(VcsimFixture.Password))).VirtualMachines.Select(vm => vm.ManagedObjectId).ToList();
            await SetCustomField(vmIds[0], "NB_LAST_BACKUP", "2024-05-01 02:00");

            var virtualMachines = (await Query(await Connect(VcsimFixture.Password))).VirtualMachines;

            var backedUp = virtualMachines.Single(vm => vm.ManagedObjectId == vmIds[0]);
            Assert.Equal("Yes", backedUp.ImageBackup);
            Assert.Equal("2024-05-01 02:00", backedUp.CustomAttributes["NB_LAST_BACKUP"]);
            var other = virtualMachines.First(vm => vm.ManagedObjectId != vmIds[0]);
            Assert.Equal("Not Found", other.ImageBackup);
            Assert.Empty(other.CustomAttributes);
        }

        /// <summary>
        /// Defines a virtual machine custom field and sets it on one machine, as a vSphere client
        /// would, through the stand-in's own SOAP interface.
        /// </summary>
        private async Task SetCustomField(string vmId, string name, string value)
        {
            using var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true };
            using var client = new HttpClient(handler);

            async Task<XDocument> Call(string body)
            {
                var envelope = $"<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>{body}</soapenv:Body></soapenv:Envelope>";
                var response = await client.PostAsync($"https://{_vcsim.ServerAddress}/sdk", new StringContent(envelope, Encoding.UTF8, "text/xml"));
                response.EnsureSuccessStatusCode();
                return XDocument.Parse(await response.Content.ReadAsStringAsync());
            }

            const string manager = "<_this type=\"CustomFieldsManager\">CustomFieldsManager</_this>";
            await Call($"<Login xmlns=\"urn:vim25\"><_this type=\"SessionManager\">SessionManager</_this><userName>{VcsimFixture.Username}</userName><password>{VcsimFixture.Password}</password></Login>");
            var field = await Call($"<AddCustomFieldDef xmlns=\"urn:vim25\">{manager}<name>{name}</name><moType>VirtualMachine</moType></AddCustomFieldDef>");
            var key = field.Descendants(XName.Get("key", "urn:vim25")).First().Value;
            await Call($"<SetField xmlns=\"urn:vim25\">{manager}<entity type=\"VirtualMachine\">{vmId}</entity><key>{key}</key><value>{value}</value></SetField>");
        }
    }
}
