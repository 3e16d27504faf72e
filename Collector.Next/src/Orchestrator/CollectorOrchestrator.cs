using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Common.Trace;
using Collector.Next.Common;
using Collector.Next.Interfaces;
using Collector.Next.Session;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Collector.Next.Orchestrator
{
    /// <summary>
    /// CollectorOrchestrator provides functions that initiate and control the collection processing
    /// based on the configuration provided.
    /// </summary>
    public static class CollectorOrchestrator
    {
        private static ITrace _logger;

        /// <summary>
        /// Consume configuration file as JSON from meta.xml and apply to Config passed in as a reference.
        /// This will augment keys if they don' t exist, otherwise leaving the keys as is to provide configured defaults.
        /// </summary>
        /// <param name="config"></param>
        private static void AddMeta(JObject config)
        {
            var metaFileLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "meta.xml");

            {
                JToken metaFile;
                string metaPath = null;
                // "Parameters" is checked before the top level. It must already exist, which is
                // why InitConfig runs AddCommandlineParams first.
                if (((JObject)config["Parameters"]).TryGetValue("metafile", StringComparison.InvariantCultureIgnoreCase, out metaFile) ||
                    config.TryGetValue("metafile", StringComparison.InvariantCultureIgnoreCase, out metaFile))
                {
                    metaPath = (string)metaFile;
                }
                else if (File.Exists(metaFileLocation))
                {
                    metaPath = metaFileLocation;
                }
                if (metaPath != null)
                {
                    IMetaConfiguration json = new MetaConfiguration(File.ReadAllText(metaPath));
                    // Only keys missing from config are added; existing keys keep their values.
                    foreach (var prop in JObject.FromObject(json).Properties())
                    {
                        if (!config.ContainsKey(prop.Name))
                        {
                            config[prop.Name] = prop.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Consume command line parameters and apply to collection config.
        /// </summary>
        /// <param name="config"></param>
        private static void AddCommandlineParams(JObject config)
        {
            //  Parameters
            var args = Environment.GetCommandLineArgs();

            // Overwrites any existing "Parameters" object, so command-line values replace, not
            // merge with, what the config held.
            config["Parameters"] = new JObject();
            bool bFirst = true;
            foreach (var item in args)
            {
                if (bFirst == true)
                {
                    // first item is the application itself
                    config["Parameters"]["StartupAppName"] = item;
                    bFirst = false;
                    continue;
                }
                var indexOf = item.IndexOf('=');
                // indexOf > 0 also sends "=value" with an empty name to the flag branch below,
                // stored under its full text.
                if (indexOf > 0)
                {
                    var k = item;
                    // One leading "/" or "-" is dropped from the key: "-host=a" and "host=a" both
                    // set "host".
                    var start = (k.StartsWith("/") || k.StartsWith("-"))?1:0;
                    var key = k.Substring(start, indexOf - start);

                    config["Parameters"][key] = item.Substring(indexOf + 1);
                    continue;
                }
                else
                {
                    // A bare switch is stored with an empty value so its presence can be tested.
                    config["Parameters"][item] = "";
                }
            }
        }
        public static ITrace TraceLog
        {
            // Created on first use; reads before any set log to the console.
            get => _logger ?? (_logger = new ContextLogger(new ConsoleLog(null), "Orchestrator"));
            set
            {
                // Every assigned logger is wrapped so entries carry the "Orchestrator" context.
                _logger = new ContextLogger(value, "Orchestrator");
            }
        }

        private static void InitConfig(JObject config)
        {
            Enforce.NotNull(config, nameof(config));
            AddCommandlineParams(config);

            // Runs after the command-line step because AddMeta reads "metafile" from the
            // Parameters it builds.
            AddMeta(config);
        }

        /// <summary>
        /// This is a wrapper for Newtonosoft deserializer that allows for environment variables to be parsed
        /// within the JSON payload. This is useful for allowing any parameter to come from
        /// an environment variable.
        /// </summary>
        /// <param name="jsonConfigFilename"></param>
        /// <returns>CollectionConfig</returns>
        public static CollectionConfig LoadCollectionConfig(string jsonConfigFilename)
        {
            var args = Environment.GetCommandLineArgs();
            // With no arguments at all, the file is not read and an empty config is returned.
            if (args.Length == 0)
            {
                return new CollectionConfig();
            }

            var replaceDictionary = new Dictionary<String, string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
                replaceDictionary[entry.Key.ToString()] = entry.Value.ToString();

            // Starts at 1 because index 0 is the application itself.
            for (var i = 1; i < args.Length; i++)
            {
                var indexOf = args[i].IndexOf('=');
                if (indexOf > 0)
                {
                    // Unlike AddCommandlineParams, the key keeps any leading "/" or "-", so
                    // "/host=x" is looked up as "/host". Command-line values override environment
                    // variables of the same name.
                    replaceDictionary[args[i].Substring(0, indexOf)] = args[i].Substring(indexOf + 1);
                }
            }
            // Set last so these two names always win over an environment variable or argument of
            // the same name.
            replaceDictionary["timestamp"] = DateTime.UtcNow.ToString("yyyyMMddTHHmmss");
            replaceDictionary["date"] = DateTime.UtcNow.ToString("yyyy-MM-dd");

            string contents = File.ReadAllText(jsonConfigFilename);

            // Lazy match: "!{a}!{b}" gives two matches, "a" and "b", never one spanning both. A
            // placeholder cannot contain "}".
            Regex patternRegex = new Regex("!{(.*?)}");
            MatchCollection matches = patternRegex.Matches(contents);

            foreach (Match match in matches)
            {
                // Strips the leading "!{" and trailing "}"; "!{host, localhost}" yields "host,
                // localhost".
                var variable = match.Value.Substring(2, match.Value.Length - 3);
                var variableParts = variable.Split(new char[] { ',' });
                var variableDefval = variableParts.Length > 1 ? variableParts[1].Trim() : "";
                string value;
                // Replace swaps every copy of the same placeholder at once, so later duplicate
                // matches find nothing left to replace. Lookup is case-insensitive; a missing name
                // with no default becomes an empty string.
                contents = contents.Replace("!{" + variable + "}", replaceDictionary.TryGetValue(variableParts[0].Trim(), out value) ? value : variableDefval);
            }

            return JsonConvert.DeserializeObject<CollectionConfig>(contents, new Newtonsoft.Json.JsonSerializerSettings()
            {
                Converters = new List<JsonConverter>() { new SecureStringConverter(), new IpAddressConverter() },
            });

        }

        public static async Task RunScriptAsync(
                JObject jsonConfig,
                CancellationToken cancellationToken,
                IProgress<IProgressDetails> progress_reporter = null
            )
        {
            Enforce.NotNull(jsonConfig, nameof(jsonConfig));

            try
            {

                // An empty "config" object keeps Collect from receiving a null session config.
                if (!jsonConfig.ContainsKey("config"))
                {
                    jsonConfig["config"] = new JObject();
                }

                await Collector.Next.Orchestrator.CollectorOrchestrator.Collect(jsonConfig.ToObject<CollectionConfig>(), cancellationToken, progress_reporter);

            }
            catch (AggregateException e)
            {
                TraceLog?.Error($"Collection failed.", e.InnerException ?? e);
                // Unwraps so callers see the real failure rather than the AggregateException
                // wrapper.
                throw e.InnerException ?? e;
            }
            catch (Exception e)
            {
                TraceLog?.Error($"Collection failed.", e);
                throw e;
            }
            finally
            {
                var logfiles = TraceLog?.LogFiles;
                if (logfiles != null)
                {
                    foreach (var logfile in logfiles)
                    {
                        // Each log file is opened with its associated application, on success and
                        // on failure alike.
                        Process.Start(logfile);
                    }
                }
            }
        }
        /// <summary>
        /// StartSession will start a collection session with the provided configuration 
        /// and report progress to the progress_reporter (IProgress) API. The return 
        /// value is a manifest document that itemizes the result of the collection including 
        /// containerId, number of files collected along with after the fact content information
        /// (SHAs).
        /// </summary>
        /// <param name="sessionConfig"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress_reporter"></param>
        /// <returns>ICollectorSession</returns>
        public static async Task<ICollectorSession> StartSessionAsync(
                JObject sessionConfig,
                CancellationToken cancellationToken,
                IProgress<IProgressDetails> progress_reporter
            )
        {
            Enforce.NotNull(sessionConfig, nameof(sessionConfig));

            // Two steps: configuration, then session start.
            var progress = new StepProgressHandler(progress_reporter, 2, TraceLog);

            progress.NextStep("Intialize Configuration...");

            // Initialize System
            await ValidateConfiguration(sessionConfig);

            progress.NextStep("Starting Session...");

            var collectorSession = new CollectorSession(sessionConfig, TraceLog);

            LogSessionInfo(collectorSession);

            return collectorSession;
        }

        /// <summary>
        /// Convenience method. Don't wait for validation. If the validation fails, it will be thrown 
        /// synchronously.
        /// </summary>
        /// <param name="sessionConfig"></param>
        /// <returns>ICollectorSession</returns>
        public static ICollectorSession StartSession(JObject sessionConfig)
        {
            try
            {
                // Blocks on the task; the real error is rethrown from the AggregateException.
                return StartSessionAsync(sessionConfig, CancellationToken.None, new Progress<IProgressDetails>()).Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Collect is the primary function to specify a entire collection script, collecting 
        /// from one or more sources with one or more consumers. At the end of a successful run,
        /// you can expect to find the collected data in the consumers (Also See: SaveToFilesystemSampleConfig).
        /// 
        /// You can also request to receive the SHA Checksums for the files which are also recommended
        /// so that they can be verified when, for example, the file is transferred, work with customer support,
        /// moved, etc.
        /// 
        /// Within the JSON file: 
        /// 
        /// id = id of the collection source
        /// config = configuration given to the collection source which typically contains credentials, hosts and or file paths. See 3rd Party Notes for information about specific sources.
        /// consumers = {
        ///         id=id of the consumer
        ///         config = configuration for the consumer which typically specifies a destination
        ///         commitOptions = is a optional JSON object that specifies what action to take on the collected data. For example, you may want to apply an event based on the number of files discovered.
        /// }
        /// 
        /// </summary>
        /// <param name="config"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress_reporter"></param>
        /// <returns>Task</returns>
        public static async Task Collect(CollectionConfig config, CancellationToken cancellationToken, IProgress<IProgressDetails> progress_reporter)
        {
            Enforce.NotNull(config, nameof(config));


            var progress = new StepProgressHandler(progress_reporter, 2, TraceLog);

            
            if (config.config == null)
            {
                config.config = new JObject();
            }


            // The session is started before the empty-collect check, so configuration is
            // initialized and logged even when nothing is collected.
            var collectorSession = await StartSessionAsync(config.config, cancellationToken, progress.NextStepProgress("Initializing Session"));

            if (config.collect == null || config.collect.Length == 0)
            {
                progress.Complete("Complete. No collections.");
                return;
            }

            List<Tuple<IManifestConsumer, JObject>> overallConsumers = new List<Tuple<IManifestConsumer, JObject>>();
            

            if (config.consumers != null)
            {
                foreach (var consumerConfig in config.consumers)
                {
                    var consumer = await collectorSession.MakeManifestConsumer(consumerConfig.id, consumerConfig.config, progress.NextStepProgressDouble("Initializing consumer " + consumerConfig.id), cancellationToken);

                    TraceLog.Info($"Consumer {consumerConfig.id} Instance InstanceId: {consumer.InstanceId}");

                    

                    overallConsumers.Add(new Tuple<IManifestConsumer, JObject>(consumer, consumerConfig.commitOptions));
                }
            }

            await DoCollections(collectorSession, config.collect, overallConsumers, cancellationToken, progress.NextStepProgress(""));

            progress.Complete("All Done");
        }

        // Initialize and Validate configuration
        private static Task ValidateConfiguration(JObject config)
        {
            Enforce.NotNull(config, nameof(config));

            // Runs on a thread-pool thread because InitConfig reads files synchronously.
            return Task.Run(() => {
                InitConfig(config);
            });
        }

        private static async Task DoCollections(ICollectorSession collectorSession, IEnumerable<SessionCollectionConfig> collect, List<Tuple<IManifestConsumer, JObject>> overallConsumers, CancellationToken cancellationToken, IProgress<IProgressDetails> progress_reporter)
        {
            
            // Count() enumerates collect once here and again in the loop.
            var progress = new StepProgressHandler(progress_reporter, collect.Count(), TraceLog);

            foreach (var collection in collect)
            {
                await DoCollection(collectorSession, collection, overallConsumers, cancellationToken, progress.NextStepProgress("Collecting from " + collection.id));
            }

            progress.Complete("All Collections Done.");
        }

        private static async Task DoCollection(
            ICollectorSession collectorSession,
            SessionCollectionConfig collection,
            List<Tuple<IManifestConsumer, JObject>> overallConsumers,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progress_reporter)
        {
            // Step count for the progress handler: 2, plus the number of consumers (2 when none),
            // plus the gather count twice. Each gather item can use two steps, one for gathering
            // and one for the per-consumer message. Example: 1 consumer and 3 gathers gives
            // 2+1+3+3 = 9.
            var progress = new StepProgressHandler(progress_reporter, (2 +
                (collection.consumers?.Length ?? 2)) + 
                (collection.gather?.Length ?? 0) +
                (collection.gather?.Length ?? (collection.consumers != null ? 0 : 1)), 
                TraceLog);

            var conn = await collectorSession.MakeAssetConnection(collection.id, collection.config, progress.NextStepProgressDouble("Initializing Collector..."), cancellationToken);

            // Returns after the asset connection is made, so a collection with no gather still
            // opens its connection.
            if (collection.gather == null)
            {
                progress.Complete("Complete. No gathering configured.");
                return;
            }

            List<Tuple<IManifestConsumer, JObject>> manifestConsumers = new List<Tuple<IManifestConsumer, JObject>>();
            // Session-wide consumers are used first. Per-collection consumers below are appended
            // to them, not used in their place.
            if (overallConsumers != null && overallConsumers.Any())
            {
                foreach (var overallConsumer in overallConsumers)
                {
                    manifestConsumers.Add(overallConsumer);
                }
            }
            else
            {
                // A default SaveToFilesystem consumer is added only when neither level defines
                // one.
                if (collection.consumers == null || collection.consumers.Any() == false)
                {
                    progress.NextStep($"No consumers set. Using default consumer (SaveToFileSystem)...");

                    // Default Consumer            
                    var json = new { Path = Path.Combine(Directory.GetCurrentDirectory(), $"{collection.id}_{DateTime.Now.ToString("yyyy-dd-M-HH-mm")}") };

                    TraceLog.Info($"No Consumer(s) specified. Adding default SaveToFilesystem - Folder: {json.Path} ");
                    manifestConsumers.Add(new Tuple<IManifestConsumer, JObject>(await collectorSession.MakeManifestConsumer("SaveToFilesystem", JObject.FromObject(json), progress.NextStepProgressDouble(), cancellationToken), null));
                }
            }
            if (collection.consumers != null)
            {
                foreach (var consumerConfig in collection.consumers)
                {
                    var consumer = await collectorSession.MakeManifestConsumer(consumerConfig.id, consumerConfig.config, progress.NextStepProgressDouble("Initializing consumer " + consumerConfig.id), cancellationToken);

                    TraceLog.Info($"Consumer {consumerConfig.id} Instance InstanceId: {consumer.InstanceId}");

                    manifestConsumers.Add(new Tuple<IManifestConsumer, JObject>(consumer, consumerConfig.commitOptions));
                }
            }

            foreach (var gather in collection.gather)
            {
                // Run the gather and wait for it to complete before moving on.
                var entries = await conn.Gather(gather.type, gather.options, progress.NextStepProgressDouble($"Gathering {gather.type}..."), cancellationToken);

                IManifestConsumable manifest = null;
                foreach (var consumer in manifestConsumers)
                {

                    // The message step is only taken once the gathered entries are fully consumed.
                    // The first consumer usually still holds a running stream at this point.
                    if (entries.IsCompleted)
                    {
                        // Previous consumer was finished. Time to add this gathering to the next 
                        // consumer.
                        progress.NextStep($"Adding {gather.type} gathering to consumer {consumer.Item1.InstanceId}");
                    }
                    // Only the first consumer receives the raw entries. Every later consumer
                    // receives that first consumer's Manifest, so consumer order matters and the
                    // first one must publish Manifest after Add.
                    if (manifest == null)
                    {
                        await consumer.Item1.Add(entries, cancellationToken);
                        manifest = consumer.Item1.Manifest;
                    }
                    else
                    {
                        await consumer.Item1.Add(manifest, cancellationToken);
                    }

                }
                // Reset so the next gather type starts again from raw entries with the first
                // consumer.
                manifest = null;
            }

            // Commit only after every gather has been added to every consumer. Committing earlier
            // would leave later gathers out.
            foreach (var consumer in manifestConsumers)
            {
                await consumer.Item1.Commit(
                        progress.NextStepProgressDouble($"Committing Consumer {consumer.Item1.InstanceId}..."),
                        cancellationToken,
                        consumer.Item2
                    );
            }

            progress.Complete();

        }


        /// <summary>
        /// ObfuscatedConfig - Clones the config and replaces parameters that are obfuscated with ***obfuscated*** 
        /// for logging purposes.
        /// </summary>
        /// <param name="config"></param>
        /// <returns>JObject</returns>
        private static JObject ObfuscatedConfig(JObject config)
        {

            // Only the Parameters section is masked. Everything else in the config is logged as it
            // is.
            List<string> obkeys  = config["ObfuscateParameters"]?.ToObject<List<string>>();
            if (obkeys == null || config.ContainsKey("Parameters") == false)
            {
                // Nothing to do
                return config;
            }

            // Masking a deep clone leaves the live session config untouched.
            JObject c = (JObject)config.DeepClone();
            foreach (var k in obkeys)
            {
                if (((JObject)c["Parameters"]).ContainsKey(k))
                {
                    c["Parameters"][k] = "***obfuscated****";
                }
            }

            return c;
        }

        private static void LogSessionInfo(ICollectorSession collectorSession)
        {
            TraceLog.Info("Collector Session Started.");
            TraceLog.Info($"Collector InstanceId: {collectorSession.InstanceId}");
            TraceLog.Info($"Collector Config: {ObfuscatedConfig(collectorSession.Config)}");

            TraceLog.Info($"Registered Asset Types: ");
            foreach (var info in collectorSession.AssetTypes)
            {
                TraceLog.Info($"   InstanceId: {info.Id}, Name: {info.Name}, Description: {info.Description}");
            }

            TraceLog.Info($"Registered Manifest Consumer Types: ");
            foreach (var info in collectorSession.ManifestConsumerTypes)
            {
                TraceLog.Info($"   InstanceId: {info.Id}, Name: {info.Name}, Description: {info.Description}");
            }

        }

    }
}
