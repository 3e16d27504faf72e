using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.vSphere.Tests;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.Controllers.vCenter;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using GartaTro.SyvoVel.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RestStandIn;
using Xunit;
using Disk = GartaTro.SyvoVel.DomainObjects.Disk;
using Server = GartaTro.SyvoVel.DomainObjects.Server;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Tests
{
    /// <summary>
    /// The SyvoVel controllers taken from a container built the way the desktop program builds its
    /// own (its session, trace and meta configuration, then the registration methods), with
    /// validation on, so that every controller the screens ask for resolves. The report model's
    /// publish flag is process-wide, so the report tests do not run in parallel.
    /// </summary>
    [Collection("performance report")]
    public class SyvoVelContainerTests : IClassFixture<VcsimFixture>, IDisposable
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();
        private readonly VcsimFixture _vcsim;
        private readonly string _folder = Directory.CreateTempSubdirectory("syvovel").FullName;
        private readonly MetaConfiguration _meta = new MetaConfiguration { CollectorId = "collector-7" };

        public SyvoVelContainerTests(VcsimFixture vcsim)
        {
            _vcsim = vcsim;
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private ServiceProvider Container(Action<IServiceCollection> before = null)
        {
            var log = new VoidLogger();
            var services = new ServiceCollection();
            before?.Invoke(services);
            services
                .AddSingleton<ICollectorSession>(new CollectorSession(_meta, log))
                .AddSingleton<ITrace>(log)
                .AddSingleton<IMetaConfiguration>(_meta)
                .AddTraceLogging(Microsoft.Extensions.Logging.LogLevel.Information, log)
                .AddCredentialControllerDependencies()
                .AddInventoryReportControllerDependencies()
                .AddPerformanceDataFrameControllerDependencies()
                .AddPerformanceReportControllerDependencies(false)
                .AddSavedSettingsControllerDependencies()
                .AddServerControllerDependencies()
                .AddTargetModelFactoryDependencies();
            return services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true });
        }

        private static SecureString Secure(string text) => new NetworkCredential(string.Empty, text).SecurePassword;

        [Fact]
        public async Task VCenter_ListsDatacentersAndDiscoversTheChosenHosts()
        {
            using var container = Container();
            var credentials = container.GetRequiredService<IRemoteCredentialController>();
            var servers = container.GetRequiredService<IServerController>();

            Assert.Equal(ApiType.VirtualCenter, (await container.GetRequiredService<IServerContentController>().GetAboutInfo(_vcsim.ServerAddress, CancellationToken.None)).ApiType);
            var datacenter = Assert.Single(await container.GetRequiredService<IDatacenterController>().GetDatacenters(_vcsim.ServerAddress,
                await credentials.Get(CommunicationProtocol.rest, VcsimFixture.Username, Secure(VcsimFixture.Password)), CancellationToken.None, NoProgress));
            Assert.Equal("DC0", datacenter.Name);
            var cluster = Assert.Single(datacenter.Clusters);
            Assert.Equal("DC0_C0", cluster.Name);
            Assert.Equal(3, cluster.HostSystemManagedObjectIds.Count);
            // The standalone host DC0_H0 belongs to the datacenter as well.
            Assert.Equal(4, datacenter.HostSystemManagedObjectIds.Count);
            Assert.False(string.IsNullOrEmpty(datacenter.VCenterInstanceUuid));

            // The filter as the server discovery screen builds it from a ticked cluster.
            var credential = await credentials.Get(CommunicationProtocol.ApiMetricService, VcsimFixture.Username, Secure(VcsimFixture.Password));
            var filter = servers.GetServerFilter(credential, new Dictionary<string, object>
            {
                { "VCenterInstanceUuid", datacenter.VCenterInstanceUuid },
                { "HostSystemManagedObjectIds", cluster.HostSystemManagedObjectIds.ToArray() },
                { "DatastoreManagedObjectIds", datacenter.DatastoreManagedObjectIds.ToArray() },
                { "CaptureGuestVmPerformance", true }
            });
            var hosts = await servers.Discover(_vcsim.ServerAddress, credential, CancellationToken.None, NoProgress, filter);

            Assert.Equal(3, hosts.Count);
            Assert.All(hosts, host =>
            {
                Assert.True(host.IsHypervisor);
                Assert.Equal(CommunicationProtocol.ApiMetricService, host.RemoteCredential.CommunicationProtocol);
                Assert.Equal(_vcsim.ServerAddress, host.ServerAttributes["DiscoveryEndpoint"]);
                Assert.Equal("True", host.ServerAttributes["CaptureGuestVmPerformance"]);
                Assert.Equal("DC0_C0", host.Cluster.Name);
                Assert.Equal(hosts.Select(node => node.Name).OrderBy(name => name), host.Cluster.NodeHostnames.OrderBy(name => name));
            });
        }

        [Fact]
        public async Task Ssh_DiscoversTheLinuxServerWithItsFileSystems()
        {
            using var container = Container();
            var address = Environment.GetEnvironmentVariable("GARTATRO_SSH_HOST") ?? throw new InvalidOperationException("source .ci/env.sh");
            var user = Environment.GetEnvironmentVariable("GARTATRO_SSH_USER");
            var password = Secure(Environment.GetEnvironmentVariable("GARTATRO_SSH_PASSWORD"));
            // As the server discovery screen asks for a login without sudo password.
            var credential = await container.GetRequiredService<IRemoteCredentialController>().GetSsh(SshElevationMethod.NonePrivileged, user, password, user, null);

            var server = Assert.Single(await container.GetRequiredService<IServerController>().Discover(address, credential, CancellationToken.None, NoProgress));

            Assert.Equal(address, server.ServerAddress);
            Assert.Equal(CommunicationProtocol.Ssh, server.RemoteCredential.CommunicationProtocol);
            Assert.Contains(server.Disks, disk => disk.Name == "/" && disk.CapacityBytes > 0);
        }

        [Fact]
        public async Task SavedSettings_KeepEachTargetsProtocolForTheReplay()
        {
            using var container = Container();
            var settings = container.GetRequiredService<ISavedSettingsController>();
            await settings.Delete(CancellationToken.None);
            try
            {
                await settings.AddLocalSystem(CancellationToken.None, "hv01");
                await settings.AddTarget("linux01", "root", CommunicationProtocol.Ssh, CancellationToken.None, SshElevationMethod.Su, "admin");
                await settings.AddTarget("vc01", "administrator", CommunicationProtocol.ApiMetricService, CancellationToken.None, null, null, true);

                var targets = (await settings.Load(CancellationToken.None)).Targets;

                // The discovery screen replays "local", "ssh" and "vcenter" targets by these names.
                Assert.Equal(new[] { "local", "ssh", "vcenter" }, targets.Select(target => target.Type));
                Assert.Equal(new object[] { SshElevationMethod.Su, "admin" }, new object[] { targets[1].ElevationMethod, targets[1].SuUsername });
                Assert.True(targets[2].GetVmPerformance);
            }
            finally
            {
                await settings.Delete(CancellationToken.None);
            }
        }

        [Fact]
        public async Task LiveUpload_StartsTheSessionSendsInventoryAndPerformanceAndEndsIt()
        {
            var record = Path.Combine(_folder, "record");
            await using var service = await StandIn.StartAsync("--fixtures", Path.Combine(AppContext.BaseDirectory, "Fixtures", "collectorsvr"), "--https", "--record", record);
            _meta.WebServiceUrl = service.BaseAddress + "collectorsvr";
            _meta.Iokit2Key = Secure(System.Security.Cryptography.RSA.Create(2048).ExportSubjectPublicKeyInfoPem());
            // WMI cannot run here: the stored host answers from the test's records.
            using var container = Container(services => services.AddSingleton<IWmiConnectorFactory>(new FixtureWmiConnectors(new Dictionary<string, JArray>())));
            await container.GetRequiredService<IPersistenceModel>().AddServerData(SyvoVelReportTests.Host(), CancellationToken.None);
            var controller = container.GetRequiredService<IPerformanceReportController>();
            var start = DateTime.Now.AddMinutes(-10);
            var target = SyvoVelReportTests.Target();

            var context = controller.GetPerformanceReportContext(start, TimeSpan.FromMinutes(10), Path.Combine(_folder, "perf"), true, "Run 1", "Project A");
            var started = await controller.StartReportCreation(context, new List<Server> { target }, CancellationToken.None);
            var first = SyvoVelReportTests.Frame(target, start.AddMinutes(2), 0, new long[] { 0 }, 1000, 0);
            var second = SyvoVelReportTests.Frame(target, start.AddMinutes(4), 20_000_000, new long[] { 15_000_000 }, 1600, 2_048_000);
            // The first frame is published at once (the run started over two minutes ago); the
            // second stays queued until the end.
            var published = await controller.PublishPerformanceMetrics(context, target, null, first, CancellationToken.None);
            await controller.PublishPerformanceMetrics(context, target, first, second, CancellationToken.None);
            var ended = await controller.EndReportCreation(context, start.AddMinutes(5), true);

            Assert.Equal(OperationResult.Success, started[Operation.LiveUpload]);
            Assert.Equal(OperationResult.Success, published[Operation.LiveUpload]);
            Assert.Equal(OperationResult.Success, ended[Operation.LiveUpload]);
            var bodies = File.ReadAllLines(Path.Combine(record, "requests.txt"))
                .Select(line => System.Xml.Linq.XDocument.Parse(File.ReadAllText(Path.Combine(record, line.Split(' ')[0] + ".body"))).Root.Elements().Last().Elements().First())
                .ToList();
            Assert.Equal(new[] { "StartCollectorRunSession", "CollectorRunSessionData", "CollectorRunSessionData", "CollectorRunSessionData", "EndCollectorRunSession" }, bodies.Select(body => body.Name.LocalName));
            // The first attribute or element of that name in a request.
            string Value(System.Xml.Linq.XElement element, string name) => element.DescendantsAndSelf()
                .SelectMany(node => node.Attributes().Where(attribute => attribute.Name.LocalName == name).Select(attribute => attribute.Value)
                    .Concat(node.Elements().Where(child => child.Name.LocalName == name).Select(child => child.Value)))
                .First();
            Assert.Equal("crs-0042", Value(bodies[1], "crsid"));
            Assert.Equal("Run 1", Value(bodies[1], "collectorRunName"));
            Assert.Equal("HV01", Value(bodies[1], "name"));
            Assert.Equal(new[] { "0", "1", "2" }, bodies.Skip(1).Take(3).Select(body => Value(body, "checkpoint")));
            Assert.Equal(new[] { "crs-0042", "true" }, new[] { Value(bodies[4], "crsid"), Value(bodies[4], "UserClosed") });
        }
    }
}
