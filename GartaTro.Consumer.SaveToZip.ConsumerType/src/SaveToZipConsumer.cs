/*
 * A consumer that writes every manifest entry (under its Name, which holds its target folder) into
 * one zip file at the path and name given in the commit options, then opens the e-mail message when
 * one is given. The SaveToZip consumer type makes it; SeltaRio's support bundle uses it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Consumer.SaveToZip.Config;

namespace GartaTro.Consumer.SaveToZip.ConsumerType
{
    [AdaptorConfig("GartaTro.Consumer.SaveToZip", "SaveToZip", "Save Manifest entries to a zip file in local Filesystem",
      AdaptorFlag.Default, null, @"{'ConfigType':'GartaTro.Consumer.SaveToZip.Config.SaveToZipConfig, GartaTro.Consumer.SaveToZip.ConsumerType, Version=1.0.0.0', 
                       'CommitOptionsType': 'GartaTro.Consumer.SaveToZip.Config.SaveToZipCommitOptions, GartaTro.Consumer.SaveToZip.ConsumerType, Version=1.0.0.0'
                      }")]
    public class SaveToZipConsumer : ManifestConsumerBase
    {
        public SaveToZipConsumer(IManifestConsumerTypeInformation consumerType, SaveToZipConfig consumerConfig) : base(consumerType, null)
        {
        }

        /// <summary>
        /// Save the manifest entries into {Path}/{ZipFileName}
        /// </summary>
        public async Task CommitAsync(SaveToZipCommitOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, PauseToken pauseToken)
        {
            var zipFileName = Path.Combine(options.Path, options.ZipFileName);

            // One step per manifest entry plus one for creating the zip file.
            var commitProgress = new StepProgressHandler(progress, (int)Manifest.Count + 1, Trace);
            commitProgress.NextStep($"Creating {zipFileName}...");
            Directory.CreateDirectory(options.Path);

            using (var zip = new ZipArchive(File.Create(zipFileName), ZipArchiveMode.Create))
            {
                foreach (var item in Manifest.Entries)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    commitProgress.NextStep($"Saving {item.Name}...");
                    using (var content = await item.GetContentAsStreamAsync())
                    using (var target = zip.CreateEntry(item.Name).Open())
                    {
                        await content.CopyToAsync(target, cancellationToken);
                    }
                }
            }

            if (options.EmailOptions != null)
            {
                await MailTo.SendEmailMessage(options.EmailOptions);
            }

            commitProgress.Complete();
        }
    }
}
