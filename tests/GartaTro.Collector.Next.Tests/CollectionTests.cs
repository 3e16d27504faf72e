using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.CredentialManagement;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.Collector.Next.Tests
{
    public class WarnTestConfig { public string Host { get; set; } }

    /// <summary>
    /// Test adaptor: its gather records the collection warnings the test asks for.
    /// </summary>
    [AdaptorConfig("WARNTEST", "WarnTest", "Adaptor of the warnings test", AdaptorFlag.Default, null,
        "{'ConfigClass':'GartaTro.Collector.Next.Tests.WarnTestConfig, GartaTro.Collector.Next.Tests', 'GatherTypes':[{'GatherType':'config', 'OptionsClass':null}]}")]
    public class WarnTestAdaptor : AssetAdaptorBase
    {
        public WarnTestAdaptor(IAssetTypeInformation assetType, WarnTestConfig config) : base(assetType) { }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            AddWarning(7, "Slow", AssetAdaptorCollectionWarningSeverity.Low, "slow answer", "a");
            AddWarning(7, "Slow", AssetAdaptorCollectionWarningSeverity.Low, "slow answer", "b");
            AddWarning(7, "Slow", AssetAdaptorCollectionWarningSeverity.Low, "slow answer", "a");
            AddWarning(9, "Denied", AssetAdaptorCollectionWarningSeverity.High, "no access", "c");
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("data.txt", "data"), cancellationToken);
        }
    }

    public class CollectionTests
    {
        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "next-" + Guid.NewGuid())).FullName;

        private static SecureString Secure(string s)
        {
            var ss = new SecureString();
            foreach (var c in s) ss.AppendChar(c);
            return ss;
        }

        private static string Plain(SecureString s)
        {
            string text = null;
            Encryption.HandleSecureString(s, t => text = t);
            return text;
        }

        [Fact]
        public async Task CollectionScript_GathersGenAIIntoSaveToFileSystem()
        {
            var dir = TempDir();
            var output = Path.Combine(dir, "out");
            var script = Path.Combine(dir, "script.json");
            File.WriteAllText(script, JsonConvert.SerializeObject(new
            {
                name = "test",
                consumers = new[] { new { id = "SaveToFilesystem", config = new { Path = output } } },
                collect = new[] { new { id = "GENAI", config = new { Host = "127.0.0.1", User = "u" }, gather = new[] { new { type = "configAndPerformance", options = new { DurationInSeconds = 5 } } } } }
            }));

            var collection = CollectorOrchestrator.MakeCollectionConfigFromFile(script, new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector());
            await collection.RunAsync(null, CancellationToken.None);

            var adaptorDir = Directory.GetDirectories(output).Single();
            Assert.StartsWith("AssetAdaptor.GenAI.", Path.GetFileName(adaptorDir));
            var files = Directory.GetFiles(Path.Combine(adaptorDir, "Collection")).Select(Path.GetFileName).OrderBy(f => f);
            Assert.Equal(new[] { "arrayperf.json", "hostlist.json", "version.txt", "volperf.json", "volumelist.json" }, files);
            Assert.Equal("\"Collected version example\"", File.ReadAllText(Path.Combine(adaptorDir, "Collection", "version.txt")));
            Assert.True(JToken.DeepEquals(JObject.Parse("{'Name':'hosts','Values':['a','b','c']}"), JToken.Parse(File.ReadAllText(Path.Combine(adaptorDir, "Collection", "hostlist.json")))));
            Assert.Equal("volumeshistory", (string)JObject.Parse(File.ReadAllText(Path.Combine(adaptorDir, "Collection", "volperf.json")))["Name"]);
            Assert.Equal("SaveToFilesystem", (string)JObject.Parse(File.ReadAllText(Path.Combine(output, "manifest.json")))["ConsumerTypeName"]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Session_FindsPlugInsBesideTheProgram_NotInTheWorkingFolder()
        {
            var dir = TempDir();
            var name = new AssemblyName("GartaTro.AssetType.InWorkingFolder");
            var builder = new PersistedAssemblyBuilder(name, typeof(object).Assembly);
            builder.DefineDynamicModule(name.Name);
            builder.Save(Path.Combine(dir, name.Name + ".dll"));
            var oldWorkingFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                Assert.Contains("GENAI", new CollectorSession(new MetaConfiguration()).AssetTypes.Select(t => t.Id));
            }
            finally
            {
                Directory.SetCurrentDirectory(oldWorkingFolder);
                Directory.Delete(dir, true);
            }
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == name.Name);
        }

        [Fact]
        public void CollectionScript_PlaceholdersComeFromEnvironmentOrDefault()
        {
            Environment.SetEnvironmentVariable("GT_NEXT_TEST_HOST", "host-from-env");
            var collection = CollectorOrchestrator.MakeCollectionConfig(@"{
                'consumers':[{'id':'SaveToFilesystem','config':{'Path':'!{GT_NEXT_TEST_UNSET, /tmp/default}'}}],
                'collect':[{'id':'GENAI','config':{'Host':'!{gt_next_test_host}','User':'!{GT_NEXT_TEST_UNSET}','Password':'!{date}'},'gather':[{'type':'config'}]}]}",
                new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector());

            var config = JObject.FromObject(collection.Targets.Single().Config);
            Assert.Equal(("host-from-env", "", DateTime.UtcNow.ToString("yyyy-MM-dd")), ((string)config["Host"], (string)config["User"], (string)config["Password"]));
            Assert.Equal("/tmp/default", (string)JObject.FromObject(collection.Consumers.Single().Config)["Path"]);
            Assert.Throws<InvalidOperationException>(() => CollectorOrchestrator.MakeCollectionConfig("{'collect':[{'id':'NOSUCHTYPE','gather':[]}]}",
                new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector()));
        }

        [Fact]
        public void CollectionScript_PlaceholderFromEnvironmentKeepsBackslashes()
        {
            Environment.SetEnvironmentVariable("GT_NEXT_TEST_WINDIR", @"C:\temp\new");
            var collection = CollectorOrchestrator.MakeCollectionConfig(@"{
                'consumers':[{'id':'SaveToFilesystem','config':{'Path':'!{GT_NEXT_TEST_WINDIR}'}}],
                'collect':[{'id':'GENAI','config':{'Host':'h'},'gather':[{'type':'config'}]}]}",
                new VoidLogger(), new PlatformInfo("test"), new VoidTelemetryCollector());

            Assert.Equal(@"C:\temp\new", (string)JObject.FromObject(collection.Consumers.Single().Config)["Path"]);
        }

        [Fact]
        public async Task DataStore_MissingIdReadAsValueTypeGivesDefault()
        {
            var session = new CollectorSession(new MetaConfiguration());
            await session.DataStore.SetData("ctx", "count", 3);

            Assert.Equal(0, await session.DataStore.GetData<int>("ctx", "missing"));
        }

        [Fact]
        public void MetaConfiguration_LoadsASettingGivenTwice()
        {
            var meta = new MetaConfiguration("<ValdafenMetaTag><Setting name='Region' value='eu' /><Setting name='region' value='us' /></ValdafenMetaTag>");

            Assert.Equal("us", meta.CustomSettings["Region"]);
        }

        [Fact]
        public async Task Manifest_KeysEntriesByNameAndSource_AndEntryTypesKeepTheirContent()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var genAI = JObject.FromObject(new { Host = "h" });
            var source1 = await session.MakeAssetConnection("GENAI", genAI, null, CancellationToken.None);
            var source2 = await session.MakeAssetConnection("GENAI", genAI, null, CancellationToken.None);
            var stranger = await new CollectorSession(new MetaConfiguration()).MakeAssetConnection("GENAI", genAI, null, CancellationToken.None);

            async Task<MemoryBlob> Blob(IAssetAdaptorInformation source, string text)
            {
                var blob = new MemoryBlob(source, "a.txt", EntryDataTypes.Text);
                await blob.AddContent(text);
                return blob;
            }

            var manifest = new Manifest.Manifest(session);
            manifest.Add(await Blob(source1, "first"));
            manifest.Add(await Blob(source1, "second"));
            manifest.Add(await Blob(source1, "third"), overwriteIfExists: false);
            manifest.Add(await Blob(source2, "other source"));
            Assert.Equal(2u, manifest.Count);
            Assert.Equal("second", await manifest.Entries.First().GetContentAsStringAsync(CancellationToken.None));
            Assert.Throws<InvalidOperationException>(() => manifest.Add(new MemoryBlob(stranger, "a.txt", EntryDataTypes.Text)));

            var temp = new TempFile(source1, "t.json", EntryDataTypes.FromExtension("t.json")) { TargetFolder = "Collection" };
            await temp.AddContent(JToken.Parse("{'k':1}"));
            Assert.Equal(("Collection/t.json", "json"), (temp.Name, temp.FileType));
            Assert.Equal(1, (int)(await temp.GetContentAsJsonAsync(CancellationToken.None))["k"]);
            var local = new LocalFile(null, temp.LocalFileName, EntryDataTypes.Json);
            Assert.Equal(temp.Size, local.Size);
            Assert.Throws<Exception>(() => new CollectionError(source1, "unreachable").Name);
        }

        [Fact]
        public async Task Consumer_WritesRolledUpWarningsFile_OnlyWithTheFeatureOn()
        {
            var meta = new MetaConfiguration();
            meta.EnabledFeatures.Add("11_2023_50067_WARNING_FACILITY");
            foreach (var featureOn in new[] { true, false })
            {
                var session = new CollectorSession(featureOn ? meta : new MetaConfiguration());
                var adaptor = await session.MakeAssetConnectionAsync(new WarnTestConfig());
                var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = TempDir() }), CancellationToken.None);
                await adaptor.GatherAsync(consumer, null, CancellationToken.None);
                await consumer.SaveWarningsFile(CancellationToken.None);
                if (!featureOn)
                {
                    Assert.Null(consumer.WarningsFileName);
                    continue;
                }

                Assert.StartsWith("Warnings_WARNTEST_", consumer.WarningsFileName);
                var warnings = JArray.Parse(File.ReadAllText(consumer.WarningsFileName));
                File.Delete(consumer.WarningsFileName);
                Assert.Equal(new[] { 9, 7 }, warnings.Select(w => (int)w["Code"]));
                Assert.Equal(new[] { "a", "b" }, warnings[1]["Details"].Select(d => (string)d["Detail"]));
                Assert.Equal(2, (int)warnings[1]["Count"]);
                Assert.Contains(consumer.Manifest.Entries, e => e.Name == consumer.WarningsFileName);
            }
        }

        [Fact]
        public async Task GatherWithNullOptions_RunsTheGatherTypeThatTakesNoOptions()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var adaptor = (AssetAdaptorBase)await session.MakeAssetConnectionAsync(new WarnTestConfig());
            var consumer = await session.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(new { Path = TempDir() }), CancellationToken.None);

            await adaptor.GatherAsync<WarnTestConfig>(null, consumer, null, CancellationToken.None);

            Assert.Contains("data.txt", consumer.Manifest.Entries.Select(e => e.Name));
        }

        [Fact]
        public void MetaConfiguration_EnablesALoneFeatureElement()
        {
            var meta = new MetaConfiguration("<ValdafenMetaTag><Feature name='11_2023_50067_WARNING_FACILITY' enabled='true' /></ValdafenMetaTag>");

            Assert.Equal(new[] { "11_2023_50067_WARNING_FACILITY" }, meta.EnabledFeatures);
        }

        [Fact]
        public async Task CredentialManager_StoresPasswordsInTheSessionVaultPerContext()
        {
            var session = new CollectorSession(new MetaConfiguration());
            var credential = await new CredentialManager(session, "ssh").MakeCredential("bob", Secure("pw1"));

            var again = await new CredentialManager(session, "ssh").GetCredential(credential.VaultSecretId);
            Assert.Equal(("bob", credential.Id, "pw1"), (again.UserName, again.Id, Plain(await again.GetPassword())));
            Assert.Null(await (await new CredentialManager(session, "other").GetCredential(credential.VaultSecretId)).GetPassword());
            Assert.Equal(new[] { credential.VaultSecretId }, await session.Secrets.GetSecretIds("ssh"));

            await credential.Remove();
            Assert.Null(await (await new CredentialManager(session, "ssh").GetCredential(credential.VaultSecretId)).GetPassword());
        }
    }
}
