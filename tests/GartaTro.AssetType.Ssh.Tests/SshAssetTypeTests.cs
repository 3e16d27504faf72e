using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Consumer.SaveToZip.Config;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using GartaTro.Ssh.Client.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Ssh.Tests
{
    [Collection("ssh host")]
    public class SshAssetTypeTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();
        private readonly SshHostFixture _host;

        public SshAssetTypeTests(SshHostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Connect_FillsOperatingSystemKernelDistroMemoryAndCpu()
        {
            var adaptor = await _host.Connect(_host.Config());

            var info = adaptor.Information;
            Assert.Equal("Linux", (string)info["OperatingSystem"]);
            Assert.False(string.IsNullOrWhiteSpace((string)info["KernelVersion"]));
            Assert.False(string.IsNullOrWhiteSpace((string)info["DistroName"]));
            Assert.True((ulong)info["MemoryInfo"]["TotalMemory"] > 0);
            Assert.True((int)info["CpuInfo"]["CpuCores"] > 0);
        }

        [Fact]
        public async Task Inventory_GatherWritesTargetInfoWithThisHostsInventory()
        {
            var adaptor = await _host.Connect(_host.Config(apps: true));

            var zip = await GatherToZip(consumer => adaptor.GatherAsync(consumer, NoProgress, CancellationToken.None));

            var info = JObject.Parse(Entry(zip, "Collection/TargetInfo.json")).ToObject<SshInformation>();
            Assert.True(info.CpuInfo.CpuCores > 0);
            Assert.True(info.MemoryInfo.TotalMemory > 0);
            Assert.All(info.RunningProcesses, process => Assert.True(process.Id > 0 && process.Name != string.Empty));
            Assert.Contains(info.InstalledApps, app => app.Name == "bash");
            Assert.NotNull(info.NetworkInformation);
            // This host has no swap: storage must be gathered all the same.
            Assert.Contains(info.StorageInformation.LinuxMountedFileSystem, fs => fs.Size > 0);
            // powermt is the fixture tool of Fixtures/tools.
            var device = info.StorageInformation.PowerPathConfig.Single();
            Assert.Equal(("emcpowera", "000197600123", "00ABC"), (device.PseudoName, device.SymmetrixId, device.LogicalDeviceId));
            // nvidia-smi is the fixture tool of Fixtures/tools.
            Assert.Equal("NVIDIA A100-SXM4-40GB", info.GPUInformation.ModelName);
            Assert.Equal(40960L * 1048576, info.GPUInformation.GPUDetails.Single().MemoryTotalBytes);
            Assert.Equal(806.25, info.GPUInformation.GPUDetails.Single().VoltageMv);
        }

        [Fact]
        public async Task Command_RunsElevatedWithSudoAndGathersToCommandFile()
        {
            var adaptor = await _host.Connect(_host.Config(elevation: "sudo"));
            var factory = SshCommandFactory.CreateFactory(new SshConfig
            {
                ElevationMethod = ElevationMethod.Sudo,
                SshPassword = new System.Net.NetworkCredential(string.Empty, _host.Password).SecurePassword
            });

            Assert.Equal("0", await adaptor.QueryAsync<string>(factory.CreateElevatedCommand("id -u"), NoProgress, CancellationToken.None));

            var zip = await GatherToZip(consumer => ((SshAdaptor)adaptor).GatherAsync(factory.CreateCommand("uname -s"), consumer, NoProgress, CancellationToken.None));

            Assert.Equal("Linux", Entry(zip, "Collection/uname -s.txt").Trim());
        }

        [Fact]
        public async Task Command_RunsElevatedWithSuAsWritten()
        {
            var adaptor = await _host.Connect(_host.Config(elevation: "su"));
            var factory = SshCommandFactory.CreateFactory(new SshConfig
            {
                ElevationMethod = ElevationMethod.Su,
                SuUsername = _host.User,
                SuPassword = new System.Net.NetworkCredential(string.Empty, _host.Password).SecurePassword
            });

            Assert.Equal("b", await adaptor.QueryAsync<string>(factory.CreateElevatedCommand("echo a b | awk '{print $2}'"), NoProgress, CancellationToken.None));
        }

        [Fact]
        public async Task Command_OverItsTimeoutThrowsTimeout()
        {
            var adaptor = await _host.Connect(_host.Config());
            var command = SshCommandFactory.CreateFactory(new SshConfig()).CreateCommand("sleep 20", SshCommandOptions.None, 1);

            await Assert.ThrowsAsync<SshTimeoutException>(() => adaptor.QueryAsync<string>(command, NoProgress, CancellationToken.None));
        }

        [Fact]
        public async Task GpuPerformance_SamplesNvidiaSmi()
        {
            var adaptor = await _host.Connect(_host.Config());

            var history = await adaptor.QueryAsync<IEnumerable<GPUPerformanceHistory>>(new SshPerformanceOptions(), NoProgress, CancellationToken.None);

            var sample = history.Single().PerformanceHistory.Single();
            Assert.Equal("GPU-0a1b", sample.Id);
            Assert.Equal("1024 MiB / 40960 MiB", sample.MemoryUtilization);
            Assert.Equal("60.50 W / 400.00 W", sample.PowerUtilization);
            await Assert.ThrowsAsync<SshGpuPerformanceException>(() => adaptor.QueryAsync<IEnumerable<GPUPerformanceHistory>>(
                new SshPerformanceOptions { Frequency = TimeSpan.FromSeconds(2), Duration = TimeSpan.FromSeconds(1) }, NoProgress, CancellationToken.None));
        }

        [Fact]
        public async Task Kubernetes_InventoryThroughKubectl()
        {
            var adaptor = await _host.Connect(_host.Config(kubernetes: true));

            var k8s = (await adaptor.QueryAsync<SshInformation>(NoProgress, CancellationToken.None)).KubernetesInformation;

            var node = k8s.Nodes.Single();
            Assert.Equal("node-1", node.NodeName);
            Assert.Equal("https://127.0.0.1:6443", node.Cluster);
            Assert.Equal("Master Node", node.Role);
            Assert.Equal(2, node.NonTerminatedPods);
            Assert.Equal(3.5, node.AllocatableCpu);
            Assert.Equal(1024UL, (ulong)node.TotalImagesSizeBytes);
            var pod = k8s.PodsAndContainers.Single();
            Assert.Equal("nginx:1.25", pod.Containers.Single().Image);
            Assert.Equal(512, k8s.Volumes.Single(volume => volume.VolumeName == "cache").UsedCapacityBytes);
            Assert.Equal("PersistentVolumeClaim", k8s.Volumes.Single(volume => volume.VolumeName == "data").VolumeType);
            var nfs = k8s.NfsPersistentVolumes.Single();
            Assert.Equal("10.0.0.50", nfs.Server);
            Assert.Equal("data-web-0", nfs.Pvc);
            var driver = k8s.CsiDrivers.Single();
            Assert.Equal("fast", driver.StorageClassName);
            Assert.True(driver.CapacityBytes > driver.MaxVolumeSizeBytes && driver.MaxVolumeSizeBytes > 0);
        }

        [Fact]
        public async Task Kubernetes_ClaimsGatheredWhenAPodHasNoVolumes()
        {
            var adaptor = await _host.Connect(_host.Config(kubernetes: true));
            _host.Run("echo idle-pod > ~/.gartatro-ssh-tests/kubectl/set");
            try
            {
                var k8s = (await adaptor.QueryAsync<SshInformation>(NoProgress, CancellationToken.None)).KubernetesInformation;

                var claim = k8s.PersistentVolumeClaims.Single();
                Assert.Equal("data-web-0", claim.PersistentVolumeClaimName);
                Assert.Equal("web-0", claim.PodName);
            }
            finally
            {
                _host.Run("rm -f ~/.gartatro-ssh-tests/kubectl/set");
            }
        }

        [Fact]
        public async Task WrongPassword_GivesTypedAuthenticationError()
        {
            var error = await Record.ExceptionAsync(() => _host.Connect(_host.Config(password: "not-the-password")));

            while (error is AggregateException || error is System.Reflection.TargetInvocationException)
                error = error.InnerException;
            Assert.IsType<GartaTro.Ssh.Client.Exceptions.SshAuthenticationException>(error);
        }

        private static string Entry(Dictionary<string, string> zip, string path) =>
            zip.Single(entry => entry.Key.EndsWith(path)).Value;

        /// <summary>
        /// Gathers into the SaveToZip consumer the session finds, commits to a zip file on disk and
        /// returns its entries' texts by path.
        /// </summary>
        private async Task<Dictionary<string, string>> GatherToZip(Func<IManifestConsumer, Task> gather)
        {
            var folder = Path.Combine(Path.GetTempPath(), "ssh-gather-" + Guid.NewGuid().ToString("N"));
            try
            {
                var consumer = await _host.Session.MakeManifestConsumer("GartaTro.Consumer.SaveToZip", new JObject(), CancellationToken.None);
                await gather(consumer);
                await consumer.CommitAsync(new SaveToZipCommitOptions { Path = folder, ZipFileName = "ssh.zip" }, NoProgress, CancellationToken.None, new PauseTokenSource().Token);

                using var zip = ZipFile.OpenRead(Path.Combine(folder, "ssh.zip"));
                return zip.Entries.ToDictionary(entry => entry.FullName, entry => new StreamReader(entry.Open()).ReadToEnd());
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
