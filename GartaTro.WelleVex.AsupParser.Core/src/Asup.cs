/*
 * Models one parsed report as a single object graph: a Header of key/value pairs plus fourteen
 * typed section properties, each deriving from Section and so carrying an Id and a JSON-ignored
 * Body. All properties are plain auto-properties with no defaults, so a section that is never
 * assigned stays null and readers must check for that.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class Asup
    {
        /// <summary>
        /// Kept apart from the sections because it holds ordered key/value pairs rather than a
        /// Section-derived model.
        /// </summary>
        public Header Header { get; set; }

        #region Sections

        public GeneralInfo GeneralInfo { get; set; }
        public Registry Registry { get; set; }
        public ServerUsage ServerUsage { get; set; }
        public SoftwareConfiguration SoftwareConfiguration { get; set; }
        public DetailedStatistics DetailedStatistics { get; set; }
        public DetailedNetworkLayer DetailedNetworkLayer { get; set; }
        public HardwareConfiguration HardwareConfiguration { get; set; }
        public GeneralStatus GeneralStatus { get; set; }
        public AdditionalInformation AdditionalInformation { get; set; }
        public SystemShowPerformanceLegacyView SystemShowPerformanceLegacyView { get; set; }
        public DetailedStorageLayer DetailedStorageLayer { get; set; }
        public DdboostInformation DdboostInformation { get; set; }
        public DetailedFilesystemLayer DetailedFilesystemLayer { get; set; }
        public CloudTierInformation CloudTierInformation { get; set; }

        #endregion
    }
}
