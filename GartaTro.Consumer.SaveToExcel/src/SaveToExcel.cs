/*
 * Writes the manifest's entries to an Excel file on the local file system, using an asset-specific
 * generator that it finds through reflection. As entries arrive, OnItemAddedCallback writes
 * nothing; it only fills in the shared config's asset type from the first entry that carries one,
 * unless the type is already set. CommitAsync then works out the output folder and file name.
 * GenerateExcel opens the file, finds the generator for that asset type in the loaded assemblies,
 * and lets it write to the stream. A failure or a cancellation deletes the partly written file.
 */
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Consumer.SaveToExcel
{
    [AdaptorConfig("Output.SaveToExcel.1", "SaveToExcel", "Save Manifest entries to excel in local Filesystem", AdaptorFlag.Default, null, "{'ConfigType':'GartaTro.Consumer.SaveToExcel.SaveToExcelConfig, GartaTro.Consumer.SaveToExcel, Version=1.0.0.0'}")]
    public class SaveToExcel : ManifestConsumerBase
    {
        /// <summary>
        /// Shared with OnItemAddedCallback, which may set AssetType, so the asset type seen at
        /// commit depends on the entries received before it.
        /// </summary>
        private readonly SaveToExcelConfig _config;

        private Task SuccessfulTask
        {
            get
            {
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// A null config is replaced by a default one, whose Path is the working directory at
        /// construction time.
        /// </summary>
        public SaveToExcel(IManifestConsumerTypeInformation consumerType, SaveToExcelConfig consumerConfig) : base(consumerType, null)
        {
            _config = consumerConfig ?? new SaveToExcelConfig();
        }

        /// <summary>
        /// Once AssetType is set, by config or by an earlier entry, later entries cannot change it.
        /// </summary>
        protected override Task OnItemAddedCallback(IManifestEntryConsumable entry, CancellationToken cancellationToken)
        {
            if (entry == null)
            {
                return SuccessfulTask;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                Trace.Info("Commit Cancellation requested.");
                throw new OperationCanceledException();
            }
            if (_config.AssetType == null)
            {
                if (entry.SourceInstance?.AssetType != null)
                {
                    _config.AssetType = entry.SourceInstance.AssetType.Name;
                }
            }
            return SuccessfulTask;
        }

        public override async Task CommitAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            var destinationPath = _config.Path ?? Directory.GetCurrentDirectory();
            // With no Filename and no asset type, the name becomes just "Collection_".
            var filename = _config.Filename ?? "Collection_" + _config.AssetType;

            // This call does nothing if the folder already exists, and it creates missing parent
            // folders.
            Directory.CreateDirectory(destinationPath);

            await GenerateExcel(destinationPath, filename, progress, cancellationToken);
        }

        private async Task GenerateExcel(string path, string fileName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var outputFilename = Path.Combine(path, fileName);
            try
            {
                // Create truncates any existing file, so no old bytes remain past the new
                // content.
                using (var sourceStream = File.Open(outputFilename, FileMode.Create))
                {
                    // The file is opened before the lookup, so a missing generator leaves an empty
                    // file, which the general catch then deletes.
                    var assetExcelGenerator = GetAssetExcelGenerator();
                    if(assetExcelGenerator == null)
                    {
                        throw new InvalidOperationException("Excel generator for " + _config.AssetType + " was not found.");
                    }
                    await assetExcelGenerator.Generate(sourceStream, new StepProgressHandler(progress, 1, Trace).NextStepProgressDouble(), cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                Trace.Info("Excel generation Cancelled");
                if (File.Exists(outputFilename))
                {
                    File.Delete(outputFilename);
                }
                // Cancellation is rethrown unchanged, unlike other errors, which are wrapped
                // below.
                throw;
            }
            catch (Exception ex)
            {
                Trace.Error("Excel generation Failed", ex);
                if (File.Exists(outputFilename))
                {
                    File.Delete(outputFilename);
                }
                throw new InvalidOperationException("Excel Generation Failed. Please check Trace Log for details.", ex);
            }

            // Completion is reported only when generation succeeded, because both catch blocks
            // rethrow.
            progress.Report((ProgressDetails)100d);
        }

        private IExcelGenerator GetAssetExcelGenerator()
        {
            var type = _config.AssetType;
            // For asset type "Foo", the names tried are "GartaTro.AssetType.Foo.ExcelGenerator"
            // and then "DotNetPLog.Next.Implementation.AssetTypes.Foo.FooExcelGenerator".
            var ns_constant = "GartaTro.AssetType." + type;
            var ns_collector = "DotNetPLog.Next.Implementation.AssetTypes." + type;

            // Tries the GartaTro generator, named "ExcelGenerator", first, and falls back to the
            // collector type named after the asset type, e.g. "<type>ExcelGenerator".
            var generatorType = FindType(ns_constant, "ExcelGenerator") ?? FindType(ns_collector, type + "ExcelGenerator");
            
            if(generatorType==null)
            {
                Trace.Error("Cannot find the Excel Generator for: " + _config.AssetType + ". Neither " + ns_constant + " nor " + ns_collector + " type found.");
                return null;
            }
            // The type needs a constructor that accepts the manifest. If the type is not an
            // IExcelGenerator, "as" gives null and the caller throws.
            return Activator.CreateInstance(generatorType, Manifest) as IExcelGenerator;
        }

        private Type FindType(string fullNamespace, string classname)
        {
            try
            {                
                // The search takes the first concrete class whose full name matches, in the order
                // the assemblies are returned. Any exception during the search is logged at debug
                // level and yields null.
                var type = AppDomain.CurrentDomain
                    .GetAssemblies()
                    .SelectMany(a => GetLoadableTypes(a))
                    .FirstOrDefault(t => t.IsClass && !t.IsAbstract && t.FullName.Split(',')[0].Equals(fullNamespace+"."+classname));
                return type;
            }
            catch (Exception ex)
            {                
                Trace.Debug("Didn't find type "+ classname + " in "+ fullNamespace, ex);
                return null;
            }
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // An assembly that only partly loads still contributes the types that did load.
                // The null entries for the failed types are dropped.
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

    }
}
