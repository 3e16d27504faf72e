/*
 * Collects tier space usage tables under one Section. Per-unit cloud usage is a table map keyed by
 * name.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class ServerUsage : Section
    {
        public ActiveTier ActiveTier { get; set; }
        public CloudTier CloudTier { get; set; }
        public Total Total { get; set; }
        public CloudTierUnitWiseSpaceUsage CloudTierUnitWiseSpaceUsage { get; set; }
        public FilesysCompression FileSysCompression { get; set; }
    }
}
