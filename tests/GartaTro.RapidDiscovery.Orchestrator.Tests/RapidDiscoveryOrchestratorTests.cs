using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.DiscoveryActiveDirectory;
using GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using GartaTro.AssetType.Ssh.DataModel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Consumer.SaveToExcel;
using GartaTro.Collector.Next.Session;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.RapidDiscovery.Orchestrator.Tests
{
    /// <summary>
    /// Each job goes the way SeltaRio's server-selection screen drives it: one collector session (which
    /// finds the asset types by their assemblies) and new RapidDiscoveryOrchestrator(session).
    /// Hosts are this machine's loopback addresses: openssh-server on 127.0.0.1:22 (GARTATRO_SSH_*),
    /// the vCenter stand-in and dnsmasq (see StandIn).
    /// </summary>
    public class RapidDiscoveryOrchestratorTests
    {
        private readonly RapidDiscoveryOrchestrator _orchestrator = new RapidDiscoveryOrchestrator(new CollectorSession(new MetaConfiguration()));
        private readonly List<RapidDiscoveryScanStatus> _updates = new List<RapidDiscoveryScanStatus>();

        private void Update(RapidDiscoveryDevice device) => _updates.Add(device.Status.Status);

        private static string Fixture(string name) => Path.Combine(AppContext.BaseDirectory, "Fixtures", name);

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text) secure.AppendChar(c);
            return secure;
        }

        private async Task<Guid> CredentialGroup(string protocol, string user, string password)
        {
            var group = await _orchestrator.MakeCredentialGroup();
            await _orchestrator.AddCredentialToCredentialGroup(group.Id, await _orchestrator.MakeRemoteCredential(user, Secure(password), "none", protocol));
            return group.Id;
        }

        private async Task<RapidDiscoveryDevice> Approve(RapidDiscoveryDevice device)
        {
            await _orchestrator.ProcessDiscoveryScanResult(new[] { device }, null, CancellationToken.None);
            return _orchestrator.GetDevices().Single(d => d.IpAddress == device.IpAddress);
        }

        [Fact]
        public async Task NetworkDiscovery_SweepsTheRangeWithReverseDns_AndApprovalMergesByAddress()
        {
            List<RapidDiscoveryDevice> devices;
            using (StandIn.StartDns(Fixture("dns-hosts")))
            {
                devices = await _orchestrator.DoNetworkDiscovery(new[] { IPAddress.Loopback }, "127.0.0.1/30", null, CancellationToken.None);
            }

            Assert.Equal(new[] { "127.0.0.0", "127.0.0.1", "127.0.0.2", "127.0.0.3" }, devices.Select(d => d.IpAddress).OrderBy(ip => ip));
            var ssh = devices.Single(d => d.IpAddress == "127.0.0.1");
            Assert.Equal(("Linux", "sweep-one.test", "Network Scan"), (ssh.OperatingSystemCategory, ssh.HostName, ssh.Source));
            Assert.Equal("Valid Host", RapidDiscoveryScanStatusHelper.GetStatusText(ssh.Status.Status));
            // Nothing answers https on 127.0.0.1:443, so no certificate status.
            Assert.Null(ssh.SslCertificateStatus);
            // No protocol port open: listed all the same (invalid targets are included).
            var other = devices.Single(d => d.IpAddress == "127.0.0.2");
            Assert.Equal(("sweep-two.test", null), (other.HostName, other.OperatingSystemCategory));

            Assert.Equal(4u, await _orchestrator.ProcessDiscoveryScanResult(devices, null, CancellationToken.None));
            // A second sweep's devices merge into those with the same address.
            Assert.Equal(0u, await _orchestrator.ProcessDiscoveryScanResult(devices.Select(d => new RapidDiscoveryDevice { IpAddress = d.IpAddress }), null, CancellationToken.None));
            Assert.Equal(4, _orchestrator.GetDevicesCount());
        }

        [Fact]
        public async Task SshScan_FillsTheDeviceFromTheHost_AndCommitWritesDevicesJson()
        {
            var device = await Approve(new RapidDiscoveryDevice { IpAddress = StandIn.Setting("GARTATRO_SSH_HOST"), HostName = "ssh-host", OperatingSystemCategory = "Linux" });
            var group = await CredentialGroup("SSH", StandIn.Setting("GARTATRO_SSH_USER"), StandIn.Setting("GARTATRO_SSH_PASSWORD"));

            var result = await _orchestrator.DoSshScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);

            Assert.Equal((1u, 0u), (result.SuccessResults, result.FailedResults));
            var scanned = _orchestrator.GetDevices().Single();
            Assert.Equal(RapidDiscoveryScanStatus.Success, scanned.Status.Status);
            Assert.StartsWith("Debian", scanned.OperatingSystemName);
            Assert.True(scanned.MemoryInformation.TotalMemory > 0);
            Assert.StartsWith(StandIn.Setting("GARTATRO_SSH_USER") + ":", scanned.CredentialId);
            Assert.IsType<SshInformation>(scanned.InventoryDataCollections["SSH"].Information);
            Assert.Equal(new[] { RapidDiscoveryScanStatus.Queued, RapidDiscoveryScanStatus.Connecting, RapidDiscoveryScanStatus.Connected,
                RapidDiscoveryScanStatus.Gathering, RapidDiscoveryScanStatus.Success }, _updates);

            var output = Directory.CreateTempSubdirectory().FullName;
            var consumer = await new CollectorSession(new MetaConfiguration()).MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = output }), CancellationToken.None);
            await _orchestrator.Commit(consumer, null, CancellationToken.None);

            var written = JArray.Parse(File.ReadAllText(Directory.GetFiles(output, "devices.json", SearchOption.AllDirectories).Single()));
            var entry = (JObject)written.Single();
            Assert.Equal("ssh-host", (string)entry["HostName"]);
            Assert.Equal("Linux", (string)entry["InventoryDataCollections"]["SSH"]["Information"]["OperatingSystem"]);
            Directory.Delete(output, true);
        }

        [Fact]
        public async Task ExcelReport_ListsTheSweptAndScannedDevicesOnTheDiscoveredSheet()
        {
            using (StandIn.StartDns(Fixture("dns-hosts")))
            {
                await _orchestrator.ProcessDiscoveryScanResult(await _orchestrator.DoNetworkDiscovery(new[] { IPAddress.Loopback }, "127.0.0.1/30", null, CancellationToken.None), null, CancellationToken.None);
            }
            var ssh = _orchestrator.GetDevices().Single(d => d.IpAddress == StandIn.Setting("GARTATRO_SSH_HOST"));
            await _orchestrator.DoSshScan(new[] { ssh.Id }, new[] { await CredentialGroup("SSH", StandIn.Setting("GARTATRO_SSH_USER"), StandIn.Setting("GARTATRO_SSH_PASSWORD")) }, Update, null, CancellationToken.None);

            // As SeltaRio's report button does it.
            var output = Directory.CreateTempSubdirectory().FullName;
            var config = new SaveToExcelConfig { AssetType = "RapidDiscovery", Path = output, Filename = "report.xlsx" };
            var consumer = await new CollectorSession(new MetaConfiguration()).MakeManifestConsumerAsync(config, new Progress<IProgressDetails>(), CancellationToken.None);
            await _orchestrator.Commit(consumer, new Progress<IProgressDetails>(), CancellationToken.None);

            using (var document = SpreadsheetDocument.Open(Path.Combine(output, "report.xlsx"), false))
            {
                var workbook = document.WorkbookPart;
                var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
                Assert.Equal(new[] { "Details", "Discovered" }, sheets.Select(s => s.Name.Value));
                var rows = ((WorksheetPart)workbook.GetPartById(sheets[1].Id)).Worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.CellValue?.Text).ToArray()).ToList();
                Assert.Equal(new[] { "127.0.0.0", "127.0.0.1", "127.0.0.2", "127.0.0.3" }, rows.Skip(1).Select(r => r[0]).OrderBy(ip => ip));
                var scanned = rows.Single(r => r[0] == ssh.IpAddress);
                Assert.Equal(("sweep-one.test", StandIn.Setting("GARTATRO_SSH_USER"), "Success"), (scanned[1], scanned[2], scanned[5]));
            }
            Directory.Delete(output, true);
        }

        [Fact]
        public async Task SshScan_CancelledWhileScanning_EndsAndMarksTheDevicesLeftCancelled()
        {
            // One more device than the orchestrator's ten workers, so one is still queued at the cancel.
            var devices = new List<RapidDiscoveryDevice>();
            for (var i = 0; i < 11; i++)
                devices.Add(await Approve(new RapidDiscoveryDevice { IpAddress = $"127.0.0.{60 + i}" }));
            var group = await CredentialGroup("SSH", "reader", "secret");
            using var cancel = new CancellationTokenSource();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _orchestrator.DoSshScan(devices.Select(d => d.Id), new[] { group },
                d => { if (d.Status.Status == RapidDiscoveryScanStatus.Connecting) cancel.Cancel(); }, null, cancel.Token));

            Assert.DoesNotContain(devices, d => (d.Status.Status & RapidDiscoveryScanStatus.Intermediate) != 0);
            Assert.Contains(devices, d => d.Status.Status == RapidDiscoveryScanStatus.Cancelled);
        }

        [Fact]
        public async Task SshScan_WithAWrongPassword_MarksTheDeviceUnauthorized()
        {
            var device = await Approve(new RapidDiscoveryDevice { IpAddress = StandIn.Setting("GARTATRO_SSH_HOST"), OperatingSystemCategory = "Linux" });
            var group = await CredentialGroup("SSH", StandIn.Setting("GARTATRO_SSH_USER"), "not-the-password");

            var result = await _orchestrator.DoSshScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);

            Assert.Equal((0u, 1u), (result.SuccessResults, result.FailedResults));
            Assert.Equal(RapidDiscoveryScanStatus.Unauthorized, _orchestrator.GetDevice(device.Id).Status.Status);
        }

        [Fact]
        public async Task SshScan_WithAnEmptyCredentialGroup_FailsTheDevice()
        {
            var device = await Approve(new RapidDiscoveryDevice { IpAddress = StandIn.Setting("GARTATRO_SSH_HOST"), OperatingSystemCategory = "Linux" });
            var group = (await _orchestrator.MakeCredentialGroup()).Id;

            var result = await _orchestrator.DoSshScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);

            Assert.Equal((0u, 1u), (result.SuccessResults, result.FailedResults));
            Assert.Equal(RapidDiscoveryScanStatus.ProtocolError, _orchestrator.GetDevice(device.Id).Status.Status);
        }

        [Fact]
        public async Task VCenterScan_RecognisesTheVCenterOnApproval_AndAddsItsVirtualMachines()
        {
            using var vCenter = StandIn.StartVCenter();
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "devices.json");
            File.WriteAllText(file, new JArray(new JObject { ["IpAddress"] = vCenter.Address, ["OperatingSystemCategory"] = "Linux" }).ToString());

            var imported = await _orchestrator.ImportDevices(file, null, CancellationToken.None);
            // Its certificate is signed by the test CA.
            Assert.Equal("Valid", imported.Single().SslCertificateStatus);
            var device = await Approve(imported.Single());
            Assert.Equal(("vCenter", "vCenter 6.5.0"), (device.OperatingSystemCategory, device.OperatingSystemName));

            var group = await CredentialGroup("vCenter", StandIn.VCenterUser, StandIn.VCenterPassword);
            var result = await _orchestrator.DoVCenterScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);

            Assert.Equal((1u, 4u, 4u), (result.SuccessResults, result.HostSuccessCount, result.VirtualMachineSuccessCount));
            Assert.StartsWith("VMware vCenter Server", _orchestrator.GetDevice(device.Id).OperatingSystemName);
            Assert.NotNull(_orchestrator.GetDevice(device.Id).InventoryDataCollections["vCenter"].Information);
            var virtualMachines = _orchestrator.GetDevices().Where(d => d.IsVirtualMachine == true).Select(d => d.HostName).OrderBy(n => n);
            Assert.Equal(new[] { "DC0_C0_RP0_VM0", "DC0_C0_RP0_VM1", "DC0_H0_VM0", "DC0_H0_VM1" }, virtualMachines);
            File.Delete(file);
        }

        [Fact]
        public async Task VCenterScan_MergedIntoTheDeviceWithItsHostName_KeepsTheGatheredData()
        {
            using var vCenter = StandIn.StartVCenter();
            // Listed before by name only: the name the stand-in's first host gives, which the scan takes.
            await _orchestrator.ProcessDiscoveryScanResult(new[] { new RapidDiscoveryDevice { HostName = "localhost" } }, null, CancellationToken.None);
            var device = await Approve(new RapidDiscoveryDevice { IpAddress = vCenter.Address, OperatingSystemCategory = "Linux" });

            await _orchestrator.DoVCenterScan(new[] { device.Id }, new[] { await CredentialGroup("vCenter", StandIn.VCenterUser, StandIn.VCenterPassword) }, Update, null, CancellationToken.None);

            var kept = _orchestrator.GetDevices().Single(d => d.IsVirtualMachine != true);
            Assert.Equal((vCenter.Address, "localhost"), (kept.IpAddress, kept.HostName));
            Assert.IsType<GartaTro.AssetType.vSphere.Config.VCenterInformation>(kept.InventoryDataCollections["vCenter"].Information);
        }

        [Fact]
        public async Task VCenterScan_OfACertificateNotSignedByATrustedCa_GoesOnOnlyWhereTheProbeFoundItInvalid()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            using var vCenter = StandIn.StartVCenter(SelfSignedCertificate(dir, out var key), key);
            var group = await CredentialGroup("vCenter", StandIn.VCenterUser, StandIn.VCenterPassword);
            // Listed with no certificate status (as a Windows device, which is not probed): the certificate is checked.
            var device = await Approve(new RapidDiscoveryDevice { IpAddress = vCenter.Address, OperatingSystemCategory = "Windows" });

            var result = await _orchestrator.DoVCenterScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);
            Assert.Equal((0u, 1u), (result.SuccessResults, result.FailedResults));
            Assert.Equal(RapidDiscoveryScanStatus.ConnectionError, _orchestrator.GetDevice(device.Id).Status.Status);

            // Found again by an import, probed "Invalid" and approved, as after the insecure certificate warning: the scan goes on.
            var file = Path.Combine(dir, "devices.json");
            File.WriteAllText(file, new JArray(new JObject { ["IpAddress"] = vCenter.Address, ["OperatingSystemCategory"] = "Linux" }).ToString());
            var imported = (await _orchestrator.ImportDevices(file, null, CancellationToken.None)).Single();
            Assert.Equal("Invalid", imported.SslCertificateStatus);
            device = await Approve(imported);

            result = await _orchestrator.DoVCenterScan(new[] { device.Id }, new[] { group }, Update, null, CancellationToken.None);
            Assert.Equal((1u, 4u), (result.SuccessResults, result.HostSuccessCount));
            Directory.Delete(dir, true);
        }

        private static string SelfSignedCertificate(string dir, out string keyFile)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            keyFile = Path.Combine(dir, "server.key");
            File.WriteAllText(keyFile, key.ExportPkcs8PrivateKeyPem());
            File.WriteAllText(Path.Combine(dir, "server.crt"), certificate.ExportCertificatePem());
            return Path.Combine(dir, "server.crt");
        }

        [Fact]
        public async Task ImportDevices_ConvertsTheLegacyFormat_AndAnExportImportsAgain()
        {
            var imported = await _orchestrator.ImportDevices(Fixture("legacy-devices.json"), null, CancellationToken.None);

            var app = imported.Single(d => d.HostName == "app-1");
            var information = Assert.IsType<SshInformation>(app.InventoryDataCollections["SSH"].Information);
            Assert.Equal(("Ubuntu 22.04.3 LTS", 8589934592ul), (information.DistroName, information.MemoryInfo.TotalMemory));
            Assert.Equal(RapidDiscoveryScanStatus.Success, app.InventoryDataCollections["SSH"].ScanStatus);
            Assert.Empty(imported.Single(d => d.HostName == "printer-1").InventoryDataCollections);

            await _orchestrator.ProcessDiscoveryScanResult(imported, null, CancellationToken.None);
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "export.json");
            await _orchestrator.ExportDevices(file);
            var again = await new RapidDiscoveryOrchestrator(new CollectorSession(new MetaConfiguration())).ImportDevices(file, null, CancellationToken.None);

            Assert.Equal(new[] { "app-1", "printer-1" }, again.Select(d => d.HostName).OrderBy(n => n));
            var appAgain = again.Single(d => d.HostName == "app-1");
            Assert.Equal(RapidDiscoveryScanStatus.Success, appAgain.Status.Status);
            Assert.Equal("Ubuntu 22.04.3 LTS", (string)((JObject)appAgain.InventoryDataCollections["SSH"].Information)["DistroName"]);
            File.Delete(file);
        }

        [Fact]
        public async Task GetDevices_JoinsTheFilterConditionsWithItsOperand()
        {
            await _orchestrator.ProcessDiscoveryScanResult(new[]
            {
                new RapidDiscoveryDevice { IpAddress = "127.0.0.21", HostName = "web-1", OperatingSystemName = "Windows Server 2019" },
                new RapidDiscoveryDevice { IpAddress = "127.0.0.22", HostName = "web-2", OperatingSystemName = "Ubuntu 22.04" },
                new RapidDiscoveryDevice { IpAddress = "127.0.0.23", HostName = "db-1", OperatingSystemName = "Ubuntu 20.04" },
            }, null, CancellationToken.None);
            var conditions = new[]
            {
                new RapidDiscoveryFilterCondition { Field = RapidDiscoveryFilterField.HostName, Condition = RapidDiscoveryCondition.StartsWith, Value = "web" },
                new RapidDiscoveryFilterCondition { Field = RapidDiscoveryFilterField.OperatingSystem, Condition = RapidDiscoveryCondition.Contains, Value = "UBUNTU" },
            };

            IEnumerable<string> Names(RapidDiscoveryFilterLogicalOperand operand) => _orchestrator
                .GetDevices(new RapidDiscoveryFilter { Conditions = conditions, Operand = operand }).Select(d => d.HostName).OrderBy(n => n);

            Assert.Equal(new[] { "web-2" }, Names(RapidDiscoveryFilterLogicalOperand.And));
            Assert.Equal(new[] { "db-1", "web-1", "web-2" }, Names(RapidDiscoveryFilterLogicalOperand.Or));
            conditions[1].IsCaseSensitive = true;
            Assert.Empty(Names(RapidDiscoveryFilterLogicalOperand.And));
        }

        /// <summary>
        /// Directory discovery (Windows only) turns each computer record into a device by these rules.
        /// </summary>
        [Fact]
        public void ActiveDirectoryRecords_BecomeDevicesByReachability()
        {
            var devices = ObjectMapper.Mapper.Map<IEnumerable<ComputerRecord>, IEnumerable<RapidDiscoveryDevice>>(new[]
            {
                new ComputerRecord { ComputerName = "srv-1", DnsHostname = "srv-1.corp.test", OperatingSystem = "Windows Server 2022", IpAddress = "127.0.0.41", PingSucceeded = true },
                new ComputerRecord { ComputerName = "lnx-1", OperatingSystem = "Ubuntu", IpAddress = "127.0.0.42" },
                new ComputerRecord { ComputerName = "old-1" },
            }).ToList();

            Assert.Equal(new[] { "srv-1.corp.test", "lnx-1", "old-1" }, devices.Select(d => d.HostName));
            Assert.Equal(new[] { "Windows", "Linux", "Windows" }, devices.Select(d => d.OperatingSystemCategory));
            Assert.Equal(new[] { "Valid Host", "InvalidHost", "DNS Lookup Failed" }, devices.Select(d => RapidDiscoveryScanStatusHelper.GetStatusText(d.Status.Status)));
            Assert.All(devices, d => Assert.Equal("Active Directory", d.Source));
        }

        /// <summary>
        /// Directory and WMI scans reach their asset types through the session and stop at the
        /// Windows-only APIs (ADSI, WMI) here.
        /// </summary>
        [Fact]
        public async Task ActiveDirectoryAndWmi_ReachTheirAssetTypes_ThatNeedWindows()
        {
            var adError = await Assert.ThrowsAsync<ActiveDirectoryConnectionException>(() => _orchestrator.GetActiveDirectoryOrganizationalUnits(
                new ActiveDirectoryScanOptions { AdPath = "LDAP://127.0.0.1/DC=corp,DC=test", Username = "reader", Password = Secure("secret") }, null, CancellationToken.None));
            Assert.IsType<PlatformNotSupportedException>(adError.InnerException);

            var device = await Approve(new RapidDiscoveryDevice { IpAddress = "127.0.0.31", OperatingSystemCategory = "Windows" });
            var result = await _orchestrator.DoWmiScan(new[] { device.Id }, new[] { await CredentialGroup("WMI", "reader", "secret") }, Update, null, CancellationToken.None);

            Assert.Equal(1u, result.FailedResults);
            Assert.Equal(RapidDiscoveryScanStatus.ConnectionError, device.Status.Status);
            Assert.Contains("System.Management", device.Status.StatusMessage);
        }
    }
}
