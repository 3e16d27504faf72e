/*
 * Turns a list of manifest entries into either a saved .siokit file in the application directory
 * or an upload to a named project, tagged as SQL_SERVER. Both paths copy the entries into a
 * BlockingCollection and mark it complete so the consumer reading it can finish. Each path then
 * hands the collection to a consumer made by the collector session and commits with the caller's
 * progress and cancellation token. File and project names come from the WMI host, or the local
 * machine name when the host is blank, plus the SQL instance name. Project names are also trimmed
 * to fit MaxProjectNameLength where the caller's part allows.
 */
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.ManifestConsumer;
using GartaTro.Consumer.SaveToSIOKIT;
using GartaTro.Consumer.Uploader;
using SeltaRio.Utility.Helper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class ManifestConsumerHandler :
        Interfaces.IManifestConsumerHandler
    {
        #region Fields

        /// <summary>
        /// Max project name length.
        /// </summary>
        private const int MaxProjectNameLength = 128;
        #endregion

        public async Task GenerateSIOKIT(
            List<IManifestEntry> manifestEntries,
            IProgress<double> progress,
            CancellationToken cancellationToken,
            SqlSyvoVelGatherOptions connectOptions)
        {
            BlockingCollection<IManifestEntry> inprogressManifestEntryCollection =
                new BlockingCollection<IManifestEntry>();

            // The collection is unbounded, so TryAdd accepts every entry in list order.
            manifestEntries.ForEach(o => inprogressManifestEntryCollection.TryAdd(o));

            var saveConsumer = (await AppRunner.CollectorSession.MakeManifestConsumer(
                    "SaveToSIOKIT",
                    JObject.FromObject(new
                    {
                        SubType = "SQL_SERVER"
                    }),
                    progress,
                    cancellationToken)
                ) as SaveToSIOKIT;

            // Marking the collection complete tells the consumer that no more items will come, so
            // reading it ends instead of waiting.
            inprogressManifestEntryCollection.CompleteAdding();
            await saveConsumer.Add(inprogressManifestEntryCollection, cancellationToken);

            // The file is written to the application base directory. Its name is built by
            // GenerateSiokitName, then passed with ".siokit" to GuaranteeExtension.
            var file = new
            {
                Path = AppDomain.CurrentDomain.BaseDirectory,
                FileName = SiokitHelper.GuaranteeExtension(
                        GenerateSiokitName(connectOptions),
                        ".siokit"
                        )
            };

            await saveConsumer.Commit(
                progress,
                cancellationToken,
                JObject.FromObject(file));
        }

        public async Task UploadSIOKIT(
            List<IManifestEntry> manifestEntries,
            IProgress<double> progress,
            CancellationToken cancellationToken,
            SqlSyvoVelGatherOptions connectOptions)
        {
            // The upload target is the generated project name with the SQL_SERVER context.
            var targetLocation = new
            {
                ProjectName = GenerateProjectName(connectOptions),
                Context = "SQL_SERVER"
            };
            BlockingCollection<IManifestEntry> inprogressManifestEntryCollection =
                new BlockingCollection<IManifestEntry>();
            manifestEntries.ForEach(o => inprogressManifestEntryCollection.TryAdd(o));

            inprogressManifestEntryCollection.CompleteAdding();
            var consumer = (await AppRunner.CollectorSession.MakeManifestConsumer(
                    "Upload",
                    Newtonsoft.Json.Linq.JObject.FromObject(targetLocation),
                    progress,
                    cancellationToken)
                ) as Uploader;

            await consumer.Add(inprogressManifestEntryCollection,cancellationToken);
            // Commit gets no extra settings here, because the target was already given when the
            // consumer was made.
            await consumer.Commit(
                    progress,
                    cancellationToken,
                    null
                    );
        }

        /// <summary>
        /// Builds the host-instance pair, for example a blank Host on machine HOST1 with instance
        /// SQLA gives "HOST1-SQLA". Both the options and their WMI options pass Enforce.NotNull
        /// before being read.
        /// </summary>
        private string GenerateMachineInstanceName(SqlSyvoVelGatherOptions connectOptions)
        {
            Enforce.NotNull(connectOptions, nameof(connectOptions));
            Enforce.NotNull(connectOptions.WmiConnectionOptions, nameof(connectOptions.WmiConnectionOptions));
            return ((string.IsNullOrWhiteSpace(connectOptions.WmiConnectionOptions.Host))
                    ? Environment.MachineName
                    : connectOptions.WmiConnectionOptions.Host) +
                "-" +
                connectOptions.InstanceName;
        }

        private string GenerateSiokitName(SqlSyvoVelGatherOptions connectOptions)
        {
            // - charachter at the end is included
            string fileName =
                (string.IsNullOrWhiteSpace(connectOptions.SiokitFileName))
                    ? string.Empty
                    : connectOptions.SiokitFileName + "-";

            // For example, SiokitFileName "nightly" with host HOST1 and instance SQLA gives
            // "SQL-nightly-HOST1-SQLA-" followed by the UTC timestamp.
            return "SQL-" + fileName + GenerateMachineInstanceName(connectOptions) + "-" + CustomDateFormatter();
        }

        private string GenerateProjectName(SqlSyvoVelGatherOptions connectOptions)
        {
            string instanceName = GenerateMachineInstanceName(connectOptions);

            string prefix = "OP-";
            // The room left for the caller's name reserves the prefix, the instance part and one
            // dash. For example, a 10-character instance gives 128 - 10 - 3 - 1 = 114.
            int remainingLength =
                MaxProjectNameLength -
                instanceName.Length -
                prefix.Length -
                1;

            string projectName = string.Empty;
            // A blank OpProjectName, or no room left, drops that part so the result is just "OP-"
            // plus the instance.
            if (!string.IsNullOrWhiteSpace(connectOptions.OpProjectName) && remainingLength > 0)
            {
                // Names shorter than the room keep their full length. Otherwise they are cut to
                // exactly the room, so a 200-character name with 114 left yields 3 + 115 + 10 =
                // 128 characters.
                projectName = connectOptions.OpProjectName.Length < remainingLength
                    ? connectOptions.OpProjectName + "-"
                    : connectOptions.OpProjectName.Substring(0, remainingLength) + "-";
            }

            return prefix + projectName + instanceName;
        }

        private string CustomDateFormatter()
        {
            // HH is a 24-hour clock, so times 12 hours apart format differently.
            return DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss");
        }
    }
}
