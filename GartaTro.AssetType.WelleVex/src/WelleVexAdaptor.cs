/*
 * Collector adaptor that turns WelleVex ASUP text files into JSON manifest entries, taking them
 * either from a local folder or by SCP from a host, as the configuration's DataSource decides. The
 * constructor checks the settings that source needs. Initialization either reports folder details
 * or connects and reports the SSH session's details. A folder gather only parses the folder's .txt
 * files. A host gather downloads the ASUPs into a fresh temporary directory, validates them as one
 * batch and then parses them, sending one indented JSON entry per file to the manifest consumer.
 */
using GartaTro.AssetType.WelleVex.Config;
using GartaTro.AssetType.WelleVex.Parser;
using GartaTro.AssetType.WelleVex.ScpClient;
using GartaTro.AssetType.WelleVex.ScpClientAdaptor;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;

namespace GartaTro.AssetType.WelleVex
{
    /// <summary>
    /// Registers the adaptor type; ConfigClass names WelleVexConfig, and the single gather type
    /// 'config' needs no options class.
    /// </summary>
    [AdaptorConfig(
        typeId: "WELLEVEX",
        name: "WelleVex",
        description: "WelleVex Asset collector",
        gatherSchema:
        @"{'ConfigClass':'GartaTro.AssetType.WelleVex.Config.WelleVexConfig, GartaTro.AssetType.WelleVex, Version=1.0.0.0', 
                       'GatherTypes':[
                        {'GatherType':'config', 'OptionsClass': null},
                       ]
                      }"
    )]
    public class WelleVexAdaptor : AssetAdaptorBase
    {
        private readonly WelleVexConfig _configuration;
        private readonly IFileProvider _welleVexFileProvider;
        private readonly IWelleVexParser _welleVexParser;
        /// <summary>
        /// Holds the SCP session opened during host initialization and used by GatherFromHost,
        /// which disposes it after parsing.
        /// </summary>
        private readonly IWelleVexScpClient _welleVexScpClient;

        /// <summary>
        /// Default wiring: the disk file provider, the SCP client over the SSH.NET proxy, and the
        /// AsupParser-based parser.
        /// </summary>
        public WelleVexAdaptor(IAssetType assetType, WelleVexConfig configuration)
            : this(assetType, configuration, new WelleVexFileProvider(), new WelleVexScpClient(new ScpClientProxy()), new WelleVexParser())
        {
        }

        public WelleVexAdaptor(IAssetType assetType, WelleVexConfig configuration, IFileProvider welleVexFileProvider,
            IWelleVexScpClient welleVexScpClient, IWelleVexParser welleVexParser)
            : base(assetType, null)
        {
            Enforce.NotNull(assetType, nameof(assetType));
            Enforce.NotNull(configuration, nameof(configuration));
            Enforce.NotNull(welleVexFileProvider, nameof(welleVexFileProvider));
            Enforce.NotNull(welleVexScpClient, nameof(welleVexScpClient));
            Enforce.NotNull(welleVexParser, nameof(welleVexParser));


            // Folder, which ASUP shares as the same enum value, needs an existing folder; any
            // other value, Host or SSH, needs all three login fields.
            if (configuration.DataSource == WelleVexDataSource.Folder)
            {
                Enforce.NotNullOrWhitespace(configuration.FolderPath, nameof(configuration.FolderPath));
                Enforce.DirectoryExist(configuration.FolderPath, nameof(configuration.FolderPath));
            }
            else
            {
                Enforce.NotNullOrWhitespace(configuration.Host, nameof(configuration.Host));
                Enforce.NotNullOrWhitespace(configuration.Username, nameof(configuration.Username));
                Enforce.NotNullOrWhitespace(configuration.Password, nameof(configuration.Password));
            }

            _configuration = configuration;
            _welleVexFileProvider = welleVexFileProvider;
            _welleVexScpClient = welleVexScpClient;
            _welleVexParser = welleVexParser;

            TargetFolder = "Collection";
        
            Trace.Debug("New instance of WelleVex Adaptor created.");
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            Enforce.NotNull(progress, nameof(progress));

            // Same Folder test as in the constructor; every non-Folder value gathers over SCP.
            if (_configuration.DataSource == WelleVexDataSource.Folder)
            {
                await GatherFromFolder(consumer, progress, cancellationToken);
            }
            else
            {
                await GatherFromHost(consumer, progress, cancellationToken);
            }
        }

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // Folder mode connects to nothing. FilesCount counts every top-level file in the
            // folder, not only the .txt files parsed later.
            if (_configuration.DataSource == WelleVexDataSource.Folder)
            {
                Trace.Debug("WelleVex Adaptor is initialized.");

                return JObject.FromObject(new WelleVexInformation
                {
                    FolderPath = _configuration.FolderPath,
                    FilesCount = Directory.GetFiles(_configuration.FolderPath).Length
                });
            }
         
            Trace.Debug("Initializing WelleVex Adaptor...");

            var initProgress = new StepProgressHandler(progress, 1, Trace);

            initProgress.NextStepProgress("Connecting...");

            await _welleVexScpClient.Connect(_configuration.Host, _configuration.Username, _configuration.Password, cancellationToken);
            // Connect's token only keeps the task from starting, so a cancellation made during the
            // connect is noticed here after it finishes. Proxy errors such as rejected credentials
            // surface from the await above.
            cancellationToken.ThrowIfCancellationRequested();

            initProgress.Complete();
            
            Trace.Debug("WelleVex Adaptor is initialized.");

            // ConnectionInfo is read with ?. because the proxy returns null when it holds no
            // client; each field is then null in the JSON.
            return JObject.FromObject(new WelleVexInformation
            {
                Host = _configuration.Host,
                User = _configuration.Username,
                SeverVersion = _welleVexScpClient.ConnectionInfo?.ServerVersion,
                Clientversion = _welleVexScpClient.ConnectionInfo?.ClientVersion,
                KeyExchangeAlgorithm = _welleVexScpClient.ConnectionInfo?.CurrentKeyExchangeAlgorithm,
                ServerEncryption = _welleVexScpClient.ConnectionInfo?.CurrentServerEncryption,
                ServerHmacAlgorithm = _welleVexScpClient.ConnectionInfo?.CurrentServerHmacAlgorithm
            });
        }

        private async Task GatherFromFolder(IManifestConsumer consumer,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Info("Collecting from folder...");

            // Two steps, initialize and then parse; folder mode runs no ASUP validation.
            var stepsProgress = new StepProgressHandler(progress, 2, Trace);

            var initProgress = stepsProgress.NextStepProgress(nameof(Initialize));
            await Initialize(initProgress, cancellationToken);

            var parseProgress = stepsProgress.NextStepProgress("Parsing files");
            await ParseFiles(_configuration.FolderPath, consumer, parseProgress, cancellationToken);

            stepsProgress.Complete();
            
            Trace.Info("Folder collected successfully.");
        }

        private async Task GatherFromHost(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Five steps in this order; the temporary-directory step only advances the count and
            // passes no child progress.
            var stepsProgress = new StepProgressHandler(progress, 5, Trace);

            var initProgress = stepsProgress.NextStepProgress(nameof(Initialize));
            // Runs before the download, which needs a connected SCP session to subscribe to
            // transfer events.
            await Initialize(initProgress, cancellationToken);

            stepsProgress.NextStepProgress("Create temporary directory");
            var temporaryDirectoryPath = _welleVexFileProvider.CreateTemporaryDirectory();

            var downloadAsupsProgress = stepsProgress.NextStepProgress("Downloading ASUPs");
            // Returns only the files that existed, saved as autosupport*.txt in the temporary
            // directory.
            var asupsPath = await _welleVexScpClient.DownloadAsups(temporaryDirectoryPath, downloadAsupsProgress, Trace, cancellationToken);

            var validateAsupsProgress = stepsProgress.NextStepProgress("Validating ASUPs");
            // Runs synchronously; an invalid file or a serial mismatch throws
            // WelleVexValidationException and stops the gather before any entry is added.
            _welleVexParser.ValidateAsups(asupsPath, validateAsupsProgress, Trace, cancellationToken);

            var parseAsupsProgress = stepsProgress.NextStepProgress("Parsing ASUPs");
            // Parses the directory's .txt files rather than the returned list; the directory was
            // created empty, so they are the downloaded files.
            await ParseFiles(temporaryDirectoryPath, consumer, parseAsupsProgress, cancellationToken);

            // Ends the SCP session once parsing has finished.
            _welleVexScpClient.Dispose();
        }

        private async Task ParseFiles(string folderPath, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // An empty result gives zero progress steps and no entries.
            var files = _welleVexFileProvider.GetFiles(folderPath, "*.txt");

            var stepProgressHandler = new StepProgressHandler(progress, files.Length, Trace);

            foreach (var file in files)
            {
                cancellationToken.ThrowIfCancellationRequested();

                stepProgressHandler.NextStep($"Parsing ASUP {Path.GetFileName(file)}");

                // Example: autosupport.3.txt becomes the entry name autosupport.3.json.
                var fileName = Path.GetFileNameWithoutExtension(file) + ".json";

                var result = _welleVexParser.ParseAsup(file);

                // A failed parse stops the loop, with the file path as the exception message;
                // files after it are not parsed.
                if (!result.IsParsed)
                {
                    throw new WelleVexParserFailedException(file, result.ParserFailedException);
                }

                // The manifest receives the parsed Asup object as JSON, not the raw ASUP text.
                var fileContent = JsonConvert.SerializeObject(result.Asup, Formatting.Indented);

                var entry = await MakeManifestEntry<TempFile>(fileName, EntryDataTypes.Json, fileContent);
                await consumer.Add(entry,cancellationToken);
            }

            stepProgressHandler.Complete();
        }
    }
}
