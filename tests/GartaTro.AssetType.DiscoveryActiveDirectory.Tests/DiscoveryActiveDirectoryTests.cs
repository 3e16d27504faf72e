using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using GartaTro.AssetType.DiscoveryActiveDirectory.Contracts;
using GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Tests
{
    /// <summary>
    /// The directory itself is reached through ADSI, which only Windows has; the adaptor's own
    /// logic is driven here through its data-provider seam, on the asset type the session found.
    /// </summary>
    public class DiscoveryActiveDirectoryTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();

        /// <summary>A directory with fixed contents, standing in for ADSI.</summary>
        private sealed class FixedDirectory : IActiveDirectoryDataProvider
        {
            public string AdPath => "LDAP://127.0.0.1/DC=corp,DC=test";

            public IEnumerable<string> GetOrganizationalUnits(CancellationToken cancellationToken) => new[] { "Sales", "Lab" };

            public Task<IEnumerable<ComputerRecord>> FindAllComputers(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) =>
                FindAllComputersInOUsAsync(null, progressReport, cancellationToken);

            public Task<IEnumerable<ComputerRecord>> FindAllComputersInOUAsync(string ou, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) =>
                FindAllComputersInOUsAsync(new[] { ou }, progressReport, cancellationToken);

            public Task<IEnumerable<ComputerRecord>> FindAllComputersInOUsAsync(IEnumerable<string> ous, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) =>
                Task.FromResult<IEnumerable<ComputerRecord>>(ous.Select(ou => new ComputerRecord { ComputerName = "srv-" + ou, OperatingSystem = "Windows Server 2022", IpAddress = "127.0.0.1", PingSucceeded = true }).ToArray());
        }

        [Fact]
        public async Task Connect_ListsTheOrganizationalUnits_AndTheOuGatherWritesInventory()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = new DiscoveryActiveDirectoryAdaptor(session.GetAssetType("DISCOVERYACTIVEDIRECTORY"), new FixedDirectory(), new ActiveDirectoryConfiguration { AdPath = "corp.test" });

            var information = await adaptor.Initialize(NoProgress, CancellationToken.None);

            Assert.Equal("LDAP://corp.test/DC=corp,DC=test", (string)information["InputAdPath"]);
            Assert.Equal(new[] { "Sales", "Lab" }, information["OrganizationalUnits"].ToObject<string[]>());

            var output = Directory.CreateTempSubdirectory().FullName;
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await adaptor.GatherAsync(new[] { "Sales" }, consumer, NoProgress, CancellationToken.None);
            await consumer.CommitAsync(null, CancellationToken.None);

            var inventory = JArray.Parse(File.ReadAllText(Directory.GetFiles(output, "Inventory.json", SearchOption.AllDirectories).Single()));
            Assert.Equal("srv-Sales", (string)inventory.Single()["ComputerName"]);
            Directory.Delete(output, true);
        }

        [Theory]
        [InlineData("corp.test", "LDAP://corp.test/DC=corp,DC=test")]
        [InlineData("LDAP://dc1.corp.test", "LDAP://dc1.corp.test/DC=dc1,DC=corp,DC=test")]
        [InlineData("LDAP://dc1.corp.test/OU=Sales,DC=corp,DC=test", "LDAP://dc1.corp.test/OU=Sales,DC=corp,DC=test")]
        public async Task AdPath_WithoutDnsServers_IsCompletedFromTheDomainName(string input, string expected)
        {
            Assert.Equal(expected, await DiscoveryActiveDirectoryDataProvider.ResolveAdPathAsync(input, null, NoProgress, CancellationToken.None));
        }

        [Fact]
        public async Task AdPath_AnAddressWithoutItsDomainPart_IsRejected()
        {
            await Assert.ThrowsAsync<ActiveDirectoryConnectionException>(() =>
                DiscoveryActiveDirectoryDataProvider.ResolveAdPathAsync("127.0.0.1", new[] { IPAddress.Loopback }, NoProgress, CancellationToken.None));
        }
    }
}
