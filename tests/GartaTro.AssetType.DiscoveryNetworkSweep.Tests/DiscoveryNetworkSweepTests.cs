using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.DiscoveryNetworkSweep.Common;
using GartaTro.AssetType.DiscoveryNetworkSweep.Configuration;
using GartaTro.AssetType.DiscoveryNetworkSweep.Models;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.DiscoveryNetworkSweep.Tests
{
    public class DiscoveryNetworkSweepTests
    {
        /// <summary>
        /// The session finds the sweep by its config class, as GartaTro.RapidDiscovery.Orchestrator connects
        /// it; the inventory gather sweeps 127.0.0.1-2, where only 127.0.0.1 has a protocol port open
        /// (openssh-server).
        /// </summary>
        [Fact]
        public async Task InventoryGather_WritesTheAnsweringHostsWithAnOpenProtocolPort()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = await session.MakeAssetConnectionAsync(new DiscoveryNetworkSweepConfig());
            var output = Directory.CreateTempSubdirectory().FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);

            await adaptor.GatherAsync(new DiscoveryNetworkSweepOptions
            {
                Range = "127.0.0.1-2",
                Protocols = new[] { new KeyValuePair<string, ushort>("Windows", 135), new KeyValuePair<string, ushort>("Linux", 22) },
                IncludeInvalidTargets = false,
            }, consumer, null, CancellationToken.None);
            await consumer.CommitAsync(null, CancellationToken.None);

            var host = (JObject)JArray.Parse(File.ReadAllText(Directory.GetFiles(output, "Inventory.json", SearchOption.AllDirectories).Single())).Single();
            Assert.Equal(("127.0.0.1", "Linux", IPStatus.Success), ((string)host["IpAddress"], (string)host["AssetType"], (IPStatus)(int)host["IpStatus"]));
            Assert.True((long)host["PingTime"] >= 0);
            Directory.Delete(output, true);
        }

        [Theory]
        [InlineData("192.0.2.7", "192.0.2.7", "192.0.2.7", 1)]
        [InlineData("192.0.2.3-5", "192.0.2.3", "192.0.2.5", 3)]
        [InlineData("192.0.2.254 - 192.0.3.1", "192.0.2.254", "192.0.3.1", 4)]
        [InlineData("192.0.2.9/30", "192.0.2.8", "192.0.2.11", 4)]
        [InlineData("192.0.2.9/255.255.255.0", "192.0.2.0", "192.0.2.255", 256)]
        public void RangeText_ExpandsToEveryAddressItCovers(string text, string first, string last, int count)
        {
            Assert.True(IpAddressRange.TryParse(text, out var addresses));
            Assert.Equal((IPAddress.Parse(first), IPAddress.Parse(last), count), (addresses.First(), addresses.Last(), addresses.Count));
        }

        [Theory]
        [InlineData("192.0.2.9-3")]
        [InlineData("192.0.2.3-300")]
        [InlineData("192.0.2.0/33")]
        [InlineData("host.example")]
        [InlineData("")]
        public void RangeText_ThatCoversNothing_IsRejected(string text)
        {
            Assert.False(IpAddressRange.TryParse(text, out _));
        }
    }
}
