using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.GenAI.Controllers;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.Facades;
using GartaTro.GenAI.Facades.Impl;
using GartaTro.GenAI.Helpers;
using GartaTro.GenAI.Infrastructure.ExtensionMethods;
using GartaTro.GenAI.Models;
using GartaTro.GenAI.SavedSettings;
using GartaTro.GenAI.SavedSettings.Impl;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.GenAI.Tests
{
    // One class: the saved-settings test moves the process's base directory, so these run one after another.
    public class GenAIServicesTests
    {
        // The GenAI part of the container SeltaRio's GenAIViewModelWrapper builds.
        private static ServiceProvider Container() => new ServiceCollection()
            .AddSingleton<ITrace, VoidLogger>()
            .AddSingleton<IStepProgressHandlerFactory, StepProgressHandlerFactory>()
            .AddSingleton<IFileSystemFacade, FileSystemFacade>()
            .AddSingleton<ISavedSettingsModel, SavedSettingsModel>()
            .AddSingleton<ISavedSettingsController, SavedSettingsController>()
            .AddGenAIServerDiscoveryDependencies()
            .BuildServiceProvider();

        [Fact]
        public async Task Discover_LoopbackServerIsFound_OtherAddressesGiveTheirErrors()
        {
            using var container = Container();
            var controller = container.GetRequiredService<IServerController>();
            Task Discover(string address) => controller.Discover(address, null, CancellationToken.None, new Progress<IProgressDetails>());

            var server = Assert.Single(await controller.Discover("127.0.0.1", null, CancellationToken.None, new Progress<IProgressDetails>()));
            Assert.Equal(("127.0.0.1", "Linux", 2), (server.HostName, server.OperatingSystem, server.GpuCount));
            Assert.Equal(new[] { "sda1:100", "sda2:200", "sda3:300" }, server.Disks.Select(d => d.Name + ":" + (d.CapacityBytes >> 30)));

            Assert.Equal(SocketError.HostDown, (await Assert.ThrowsAsync<SocketException>(() => Discover("127.0.0.2"))).SocketErrorCode);
            Assert.Equal(SocketError.ConnectionRefused, (await Assert.ThrowsAsync<SocketException>(() => Discover("127.0.0.3"))).SocketErrorCode);
            Assert.Equal("Test exception details", (await Assert.ThrowsAsync<Exception>(() => Discover("127.0.0.4"))).Message);
            Assert.Equal(SocketError.HostUnreachable, (await Assert.ThrowsAsync<SocketException>(() => Discover("gpu-server"))).SocketErrorCode);
            await Assert.ThrowsAsync<ArgumentNullException>(() => Discover(" "));
        }

        [Fact]
        public async Task IsUrlAccessible_HeadThenGetOn405_FalseWhenNothingAnswers()
        {
            var fixtures = Directory.CreateTempSubdirectory("genai-metrics").FullName;
            Directory.CreateDirectory(Path.Combine(fixtures, "HEAD"));
            Directory.CreateDirectory(Path.Combine(fixtures, "GET"));
            File.WriteAllText(Path.Combine(fixtures, "HEAD", "metrics.status"), "405");
            File.WriteAllText(Path.Combine(fixtures, "GET", "metrics"), "DCGM_FI_DEV_GPU_TEMP{gpu=\"0\"} 40\n");

            using var container = Container();
            var http = container.GetRequiredService<IHttpHelper>();
            int port;
            await using (var exporter = await RestStandIn.StandIn.StartAsync("--fixtures", fixtures))
            {
                port = exporter.Port;
                Assert.True(await http.IsUrlAccessibleAsync($"http://127.0.0.1:{port}/metrics"));
                Assert.False(await http.IsUrlAccessibleAsync($"http://127.0.0.1:{port}/other"));
            }
            Assert.False(await http.IsUrlAccessibleAsync($"http://127.0.0.1:{port}/metrics"));
            Assert.False(await http.IsUrlAccessibleAsync("metrics"));
        }

        [Fact]
        public async Task SavedSettings_WrittenAndReadBack_InTheChosenFolder()
        {
            var folder = Directory.CreateTempSubdirectory("genai-settings").FullName;
            var ct = CancellationToken.None;
            var previous = AppContext.BaseDirectory;
            // The settings file sits in the program's base directory; the test points that setting at its folder.
            AppDomain.CurrentDomain.SetData("APP_CONTEXT_BASE_DIRECTORY", folder + Path.DirectorySeparatorChar);
            try
            {
                using var container = Container();
                var settings = container.GetRequiredService<ISavedSettingsController>();
                Assert.Null(await settings.Load(ct));

                await settings.AddTarget("gpu1", "root", CommunicationProtocol.Ssh, ct, SshElevationMethod.Sudo, "ignored");
                await settings.AddTarget("gpu2", "admin", CommunicationProtocol.Ssh, ct, SshElevationMethod.Su, "root");
                await settings.AddTarget("gpu1", "ops", CommunicationProtocol.Ssh, ct);
                await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => settings.AddTarget("gpu3", "admin", CommunicationProtocol.Ssh, ct, SshElevationMethod.Su));

                var file = JObject.Parse(File.ReadAllText(Path.Combine(folder, "GartaTro_GenAI_Configuration.json")));
                Assert.Equal(new[] { "ssh", "ssh" }, file["Targets"].Select(t => (string)t["Type"]));
                var loaded = await settings.Load(ct);
                Assert.Equal(new[] { "gpu2 admin Su root", "gpu1 ops  " },
                    loaded.Targets.Select(t => $"{t.Address} {t.Username} {t.ElevationMethod} {t.SuUsername}"));

                Assert.True(await settings.SavedSettingsExist(ct));
                await settings.Delete(ct);
                Assert.False(await settings.SavedSettingsExist(ct));
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("APP_CONTEXT_BASE_DIRECTORY", previous);
            }
        }
    }
}
