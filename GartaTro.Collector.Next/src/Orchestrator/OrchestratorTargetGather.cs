using System;
using System.Linq;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Orchestrator
{
    /// <summary>
    /// A Gathering Config descriptor class for the Orchestrator
    /// </summary>
    public class OrchestratorTargetGather
    {
        /// <summary>
        /// The GatherType to use
        /// </summary>
        public string GatherType { get; set; }
        /// <summary>
        /// The GatherOptions
        /// </summary>
        public object GatherOptions { get; set; }
        /// <summary>
        /// An optional Delay to execute the gather
        /// </summary>
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// An optional flag requesting the Collector Manifest reader to commit any gathered resource upon gathering (if the Asset
        /// driver supports commit on gather). 
        /// </summary>
        public bool CommitGathered { get; set; }

        internal OrchestratorTargetGather(IAssetTypeInformation assetType, SessionCollectionGatherConfig gatherConfig)
        {
            // Gather types are matched case-insensitively against the asset type's contract
            // schema; a schema with no gather types yields null here and ends in the exception
            // below.
            var gatherType = assetType.ContractSchema.GatherTypes?.FirstOrDefault(r => String.Compare(r.GatherType, gatherConfig.type, StringComparison.InvariantCultureIgnoreCase) == 0);
            if (gatherType == null)
            {
                throw new InvalidOperationException($"Gather Type '{gatherConfig.type}' not found in Asset type {assetType.Id} ");
            }

            // Keeps the configured spelling of the type, not the schema's, so casing may differ
            // from the matched entry.
            GatherType = gatherConfig.type;
            if (gatherType.OptionsClass != null)
            {
                // Missing options fall back to a default instance of the options class, so
                // GatherOptions is never null when the schema declares a class; without one it
                // stays null.
                GatherOptions = gatherConfig.options != null ? gatherConfig.options.ToObject(gatherType.OptionsClass) : Activator.CreateInstance(gatherType.OptionsClass);
            }

            this.Delay = gatherConfig.delay;
            this.CommitGathered = gatherConfig.commitBatch;
        }
    }
}
