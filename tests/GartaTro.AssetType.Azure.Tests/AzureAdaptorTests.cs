using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.AssetType.Azure.Config;
using GartaTro.AssetType.Azure.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Session;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.AssetType.Azure.Tests
{
    /// <summary>
    /// The Azure stand-in: RestStandIn over https answers the sign-in (instance discovery, token)
    /// and Resource Manager from hand-made fixtures, with a certificate naming the real hosts; the
    /// CONNECT proxy from stubs/ tunnels every connection to it. HTTPS_PROXY points this test
    /// process at the proxy (set here, restored on dispose), so the code keeps its real endpoints.
    /// Then one collection runs the way the program joins it: the session finds the "AZURE" asset
    /// type, connects, gathers into SaveToFilesystem, which hands its manifest on to SaveToExcel.
    /// </summary>
    public sealed class AzureCollectionFixture : IAsyncLifetime
    {
        public const string ClientId = "app-1";
        public const string Subscription = "sub-1";
        public const string Tenant = "tenant-1";
        /// <summary>A tenant whose sign-in answers as it does to a wrong client secret.</summary>
        public const string RefusingTenant = "tenant-2";
        private const string Sub = "/subscriptions/" + Subscription;
        private const string Ids = Sub + "/resourceGroups/rg1/providers/";

        private string _fixtures;
        private string _previousProxy;
        private RestStandIn.StandIn _standIn;
        private AzureProxy.ConnectProxy _proxy;

        public string OutputFolder { get; } = Path.Combine(Path.GetTempPath(), "azure-collection-" + Guid.NewGuid().ToString("N"));

        public static JObject Config(string tenant, string secret = "secret-1") =>
            JObject.FromObject(new AzureConfig { ClientId = ClientId, ClientSecret = secret, TenantId = tenant, SubscriptionId = Subscription });

        public async Task InitializeAsync()
        {
            _fixtures = Directory.CreateTempSubdirectory("azure-fixtures").FullName;
            WriteFixtures();
            _standIn = await RestStandIn.StandIn.StartAsync("--fixtures", _fixtures, "--https", "--host", "login.microsoftonline.com", "--host", "management.azure.com");
            _proxy = AzureProxy.ConnectProxy.Start(_standIn.Port);
            _previousProxy = Environment.GetEnvironmentVariable("HTTPS_PROXY");
            Environment.SetEnvironmentVariable("HTTPS_PROXY", _proxy.Address.ToString());

            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = await session.MakeAssetConnection("AZURE", Config(Tenant), new Progress<double>(), CancellationToken.None);
            var files = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = OutputFolder }), CancellationToken.None);
            var excel = await session.MakeManifestConsumer("SaveToExcel", JObject.FromObject(new { Path = OutputFolder, Filename = "azure.xlsx" }), CancellationToken.None);

            await adaptor.GatherAsync(files, new Progress<IProgressDetails>(), CancellationToken.None);
            await excel.Add(files.Manifest, CancellationToken.None);
            await files.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);
            await excel.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default);
        }

        private void Write(string path, string json)
        {
            var file = Path.Combine(_fixtures, path.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json.Replace('\'', '"'));
        }

        private static string List(params string[] items) => "{'value':[" + string.Join(",", items) + "]}";

        private void WriteFixtures()
        {
            Write("GET/common/discovery/instance.json",
                "{'tenant_discovery_endpoint':'https://login.microsoftonline.com/" + Tenant + "/.well-known/openid-configuration','api-version':'1.1'," +
                "'metadata':[{'preferred_network':'login.microsoftonline.com','preferred_cache':'login.windows.net','aliases':['login.microsoftonline.com','login.windows.net']}]}");
            Write("POST/" + Tenant + "/oauth2/token.json",
                "{'token_type':'Bearer','expires_in':'3599','expires_on':'4102444800','resource':'https://management.core.windows.net/','access_token':'token-1'}");
            Write("POST/" + RefusingTenant + "/oauth2/token.json",
                "{'error':'invalid_client','error_description':'AADSTS7000215: Invalid client secret provided.','error_codes':[7000215]}");
            Write("POST/" + RefusingTenant + "/oauth2/token.status", "401");
            Write("GET" + Sub + "/index.json", "{'id':'" + Sub + "','subscriptionId':'" + Subscription + "','displayName':'Inventory','state':'Enabled'}");

            var vm = Ids + "Microsoft.Compute/virtualMachines/web1";
            var nic = Ids + "Microsoft.Network/networkInterfaces/web1-nic";
            var subnet = Ids + "Microsoft.Network/virtualNetworks/vnet1/subnets/default";
            var osDisk = Ids + "Microsoft.Compute/disks/web1-os";
            var pool = Ids + "Microsoft.Network/loadBalancers/web-lb/backendAddressPools/pool1";
            var scaleSet = Ids + "Microsoft.Compute/virtualMachineScaleSets/web-ss";
            var server = Ids + "Microsoft.Sql/servers/sql1";

            // The list names the size only; the machine read with its instance view holds the rest.
            Write("GET" + Sub + "/providers/Microsoft.Compute/virtualMachines.json",
                List("{'id':'" + vm + "','name':'web1','location':'eastus','properties':{'vmId':'vm-1','hardwareProfile':{'vmSize':'Standard_D2s_v3'}}}"));
            Write("GET" + vm + ".json",
                "{'id':'" + vm + "','name':'web1','location':'eastus','properties':{'vmId':'vm-1','hardwareProfile':{'vmSize':'Standard_D2s_v3'}," +
                "'storageProfile':{'imageReference':{'publisher':'Canonical','offer':'UbuntuServer','sku':'18.04-LTS','exactVersion':'18.04.1'},'osDisk':{'name':'web1-os','diskSizeGB':30,'managedDisk':{'id':'" + osDisk + "'}},'dataDisks':[]}," +
                "'networkProfile':{'networkInterfaces':[{'id':'" + nic + "','properties':{'primary':true}}]}," +
                "'availabilitySet':{'id':'" + Ids + "Microsoft.Compute/availabilitySets/web-as'}," +
                "'instanceView':{'statuses':[{'code':'ProvisioningState/succeeded','displayStatus':'Provisioning succeeded'},{'code':'PowerState/running','displayStatus':'VM running'}]}}}");
            Write("GET" + Sub + "/providers/Microsoft.Compute/locations/eastus/vmSizes.json",
                "{'value':[{'name':'Standard_B1s','numberOfCores':1,'memoryInMB':1024},{'name':'Standard_D2s_v3','numberOfCores':2,'osDiskSizeInMB':1047552,'resourceDiskSizeInMB':16384,'memoryInMB':8192,'maxDataDiskCount':4}]}");
            Write("GET" + Sub + "/providers/Microsoft.Compute/disks.json", List(
                "{'id':'" + osDisk + "','name':'web1-os','location':'eastus','sku':{'name':'Premium_LRS'},'properties':{'diskSizeBytes':32212254720,'diskIOPSReadWrite':120,'diskMBpsReadWrite':25,'diskState':'Attached','tier':'P4','encryption':{'type':'EncryptionAtRestWithPlatformKey'}}}",
                "{'id':'" + Ids + "Microsoft.Compute/disks/spare','name':'spare','location':'eastus','sku':{'name':'Standard_LRS'},'properties':{'diskSizeBytes':68719476736,'diskState':'Unattached'}}"));
            Write("GET" + Sub + "/providers/Microsoft.Compute/virtualMachineScaleSets.json", List(
                "{'id':'" + scaleSet + "','name':'web-ss','location':'eastus','sku':{'name':'Standard_B1s','capacity':1},'properties':{'uniqueId':'ss-1'," +
                "'virtualMachineProfile':{'storageProfile':{'imageReference':{'publisher':'Canonical','offer':'UbuntuServer','sku':'18.04-LTS','version':'latest'}}}}}"));
            Write("GET" + scaleSet + "/virtualMachines.json", List(
                "{'id':'" + scaleSet + "/virtualMachines/0','name':'web-ss_0','instanceId':'0','location':'eastus','sku':{'name':'Standard_B1s'},'properties':{'vmId':'ssvm-1'," +
                "'storageProfile':{'osDisk':{'diskSizeGB':30}},'networkProfile':{'networkInterfaces':[{'id':'" + scaleSet + "/virtualMachines/0/networkInterfaces/ss-nic'}]}," +
                "'networkProfileConfiguration':{'networkInterfaceConfigurations':[{'name':'ss-nic','properties':{'ipConfigurations':[{'name':'ipc','properties':{'subnet':{'id':'" + subnet + "'},'loadBalancerBackendAddressPools':[{'id':'" + pool + "'}]}}]}}]}}}"));
            Write("GET" + Sub + "/providers/Microsoft.Compute/availabilitySets.json", List(
                "{'id':'" + Ids + "Microsoft.Compute/availabilitySets/web-as','name':'web-as','location':'eastus','properties':{'platformUpdateDomainCount':5,'platformFaultDomainCount':2}}"));
            Write("GET" + Sub + "/providers/Microsoft.Network/networkInterfaces.json", List(
                "{'id':'" + nic + "','name':'web1-nic','location':'eastus','properties':{'primary':true,'virtualMachine':{'id':'" + vm + "'},'ipConfigurations':[{'name':'ipconfig1','properties':{" +
                "'privateIPAddress':'10.0.0.4','primary':true,'subnet':{'id':'" + subnet + "'},'publicIPAddress':{'id':'" + Ids + "Microsoft.Network/publicIPAddresses/web1-ip'},'loadBalancerBackendAddressPools':[{'id':'" + pool + "'}]}}]}}"));
            Write("GET" + Sub + "/providers/Microsoft.Network/virtualNetworks.json", List(
                "{'id':'" + Ids + "Microsoft.Network/virtualNetworks/vnet1','name':'vnet1','location':'eastus','properties':{'subnets':[{'id':'" + subnet + "','name':'default'}]}}"));
            Write("GET" + Sub + "/providers/Microsoft.Network/publicIPAddresses.json", List(
                "{'id':'" + Ids + "Microsoft.Network/publicIPAddresses/lb-ip','name':'lb-ip','location':'eastus','properties':{'ipAddress':'20.0.0.9'}}",
                "{'id':'" + Ids + "Microsoft.Network/publicIPAddresses/web1-ip','name':'web1-ip','location':'eastus','properties':{'ipAddress':'20.0.0.4'}}"));
            Write("GET" + Sub + "/providers/Microsoft.Network/loadBalancers.json", List(
                "{'id':'" + Ids + "Microsoft.Network/loadBalancers/web-lb','name':'web-lb','location':'eastus','sku':{'name':'Standard'},'properties':{" +
                "'frontendIPConfigurations':[{'name':'fe','properties':{'publicIPAddress':{'id':'" + Ids + "Microsoft.Network/publicIPAddresses/lb-ip'}}}],'backendAddressPools':[{'id':'" + pool + "','name':'pool1'}]}}"));
            Write("GET" + Sub + "/providers/Microsoft.Storage/storageAccounts.json", List(
                "{'id':'" + Ids + "Microsoft.Storage/storageAccounts/store1','name':'store1','location':'eastus','kind':'StorageV2','sku':{'name':'Standard_LRS'},'properties':{}}"));
            Write("GET" + Sub + "/providers/Microsoft.Sql/servers.json", List(
                "{'id':'" + server + "','name':'sql1','location':'eastus','kind':'v12.0','properties':{'state':'Ready'}}"));
            Write("GET" + server + "/databases.json", List(
                "{'id':'" + server + "/databases/orders','name':'orders','location':'eastus','properties':{'databaseId':'8a0c2d5e-0000-4000-8000-000000000001','maxSizeBytes':'268435456000'," +
                "'status':'Online','edition':'Standard','serviceLevelObjective':'S0','elasticPoolName':'pool1'}}"));
            Write("GET" + server + "/elasticPools.json", List(
                "{'id':'" + server + "/elasticPools/pool1','name':'pool1','location':'eastus','properties':{'state':'Ready','edition':'Standard','dtu':100,'storageMB':102400}}"));
            Write("GET" + Sub + "/providers/Microsoft.Sql/managedInstances.json", List());
            Write("GET" + Sub + "/providers/Microsoft.ContainerRegistry/registries.json", List());
            Write("GET" + Sub + "/providers/Microsoft.ContainerInstance/containerGroups.json", List());
            Write("GET" + Sub + "/providers/Microsoft.ContainerService/managedClusters.json", List());
            // Resource Manager refuses one kind: that kind is marked Error, the others go on.
            Write("GET" + Sub + "/providers/Microsoft.Web/sites.json",
                "{'Code':'AuthorizationFailed','Message':'The client does not have authorization to perform action Microsoft.Web/sites/read.'}");
            Write("GET" + Sub + "/providers/Microsoft.Web/sites.status", "403");
        }

        public async Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable("HTTPS_PROXY", _previousProxy);
            _proxy?.Dispose();
            if (_standIn != null) await _standIn.DisposeAsync();
            foreach (var dir in new[] { OutputFolder, _fixtures })
                if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    public class AzureAdaptorTests : IClassFixture<AzureCollectionFixture>
    {
        private readonly AzureCollectionFixture _collection;

        public AzureAdaptorTests(AzureCollectionFixture collection)
        {
            _collection = collection;
        }

        [Fact]
        public void Collect_WritesInventoryOfEveryKind_RefusedKindIsError()
        {
            var inventory = JObject.Parse(File.ReadAllText(Directory.GetFiles(_collection.OutputFolder, "inventory.json", SearchOption.AllDirectories).Single()));
            var resources = inventory["Resources"];

            var vm = Assert.Single(resources["VirtualMachines"]);
            Assert.Equal(("web1", "VM running"), ((string)vm["name"], (string)vm["properties.instanceView"]["statuses"][1]["displayStatus"]));
            Assert.Equal(("Standard_D2s_v3", 2, 8192), ((string)vm["properties.hardwareProfile"]["vmSize"], (int)vm["properties.hardwareProfile"]["numberOfCores"], (int)vm["properties.hardwareProfile"]["memoryInMB"]));
            Assert.Equal(new[] { "web1-os", "spare" }, resources["Disks"].Select(d => (string)d["name"]));
            var scaleSet = Assert.Single(resources["VirtualMachineScaleSets"]);
            Assert.Equal(("web-ss", "ss-1", "web-ss_0"), ((string)scaleSet["name"], (string)scaleSet["properties.uniqueId"], (string)Assert.Single(scaleSet["VirtualMachines"])["name"]));
            Assert.Equal("web1-nic", (string)Assert.Single(resources["NetworkInterfaces"])["name"]);
            Assert.Equal("vnet1", (string)Assert.Single(resources["VirtualNetworks"])["name"]);
            Assert.Equal("web-as", (string)Assert.Single(resources["AvailabilitySets"])["name"]);
            Assert.Equal(2, resources["PublicIPAddresses"].Count());
            Assert.Equal("web-lb", (string)Assert.Single(resources["LoadBalancers"])["name"]);
            Assert.Equal("store1", (string)Assert.Single(resources["StorageAccounts"])["name"]);
            var databases = resources["Databases"];
            Assert.Equal(("sql1", "orders", "pool1"), ((string)Assert.Single(databases["Servers"])["name"], (string)Assert.Single(databases["Databases"])["name"], (string)Assert.Single(databases["ElasticPools"])["name"]));
            Assert.Empty(resources["Websites"]);

            foreach (var kind in new[] { "VirtualMachines", "Disks", "VirtualMachineScaleSets", "NetworkInterfaces", "VirtualNetworks", "AvailabilitySets", "PublicIPAddresses", "LoadBalancers", "Databases", "StorageAccounts", "Kubernetes" })
                Assert.Equal("Success", (string)inventory["Status"][kind]["eastus"]);
            Assert.Equal("Error", (string)inventory["Status"]["Websites"]["westeurope"]);
        }

        [Fact]
        public void ExcelReport_HasDetailsAndResourceSheets()
        {
            using var document = SpreadsheetDocument.Open(Path.Combine(_collection.OutputFolder, "azure.xlsx"), false);
            var workbook = document.WorkbookPart;
            var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
            string[] Rows(string sheet) => ((WorksheetPart)workbook.GetPartById(sheets.Single(s => s.Name == sheet).Id)).Worksheet
                .Descendants<Row>().Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.CellValue?.Text))).ToArray();

            Assert.Equal("Details", sheets[0].Name);
            Assert.Contains(Rows("Collection Status"), r => r == "eastus|Success|Success|Success|Success|Success|Success|Success|Success|Success");
            var vm = Assert.Single(Rows("Azure VMs"), r => r.StartsWith("web1|", StringComparison.Ordinal));
            Assert.Contains("|vm-1|VM running|Standard_D2s_v3|2|8192|", vm);
            Assert.Contains("|web1-nic|", vm);
            Assert.Contains("|20.0.0.4|10.0.0.4|", vm);
            Assert.Contains("|web-as|5|2", vm);
            Assert.Contains(Rows("Azure Disks"), r => r.StartsWith("web1|", StringComparison.Ordinal) && r.Contains("|web1-os|") && r.Contains("|OS Disk|30|120|25|Premium_LRS|P4|Attached|"));
            Assert.Contains(Rows("Load Balancers"), r => r.StartsWith("web1|", StringComparison.Ordinal) && r.Contains("|web-lb|") && r.Contains("|20.0.0.9|No"));
            Assert.Contains(Rows("Load Balancers"), r => r.StartsWith("web-ss_0|", StringComparison.Ordinal) && r.EndsWith("|Yes", StringComparison.Ordinal));
            Assert.Contains(Rows("Azure SQL Database"), r => r.StartsWith("sql1|", StringComparison.Ordinal) && r.Contains("|orders|"));
            Assert.Contains(Rows("Storage Accounts"), r => r.StartsWith("store1|", StringComparison.Ordinal));
        }

        [Fact]
        public async Task Connect_ValidatesTheServicePrincipal()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = await session.MakeAssetConnection("AZURE", AzureCollectionFixture.Config(AzureCollectionFixture.Tenant), new Progress<double>(), CancellationToken.None);
            Assert.Equal((AzureCollectionFixture.ClientId, AzureCollectionFixture.Subscription), ((string)adaptor.Information["Host"], (string)adaptor.Information["User"]));

            var error = await Assert.ThrowsAsync<AzureConnectorException>(() => session.MakeAssetConnection("AZURE",
                AzureCollectionFixture.Config(AzureCollectionFixture.RefusingTenant, "wrong-secret"), new Progress<double>(), CancellationToken.None));
            Assert.Equal("Authentication Failed", error.Title);
        }

        [Fact]
        public void SqlDatabaseSheet_TakesTheServerWhoseWholeIdPrefixesTheDatabase()
        {
            var ids = "/subscriptions/sub-1/resourceGroups/rg/providers/Microsoft.Sql/servers/";
            var root = new GartaTro.Azure.Common.Models.AzureRoot { Resources = new GartaTro.Azure.Common.Models.Resources { Databases = new GartaTro.Azure.Common.Models.DatabasesAndServers
            {
                Servers = new[] { new GartaTro.Azure.Common.Models.Server { Id = ids + "sql1", Name = "sql1" }, new GartaTro.Azure.Common.Models.Server { Id = ids + "sql10", Name = "sql10" } },
                Databases = new[] { new GartaTro.Azure.Common.Models.Database { Id = ids + "sql10/databases/orders", Name = "orders" } }
            } } };

            Assert.Equal("sql10", Assert.Single(new GartaTro.Azure.Common.Excel.DataSources.SqlDatabaseDataSource().GetRows(root)).ServerName);
        }
    }
}
