using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    /// <summary>
    /// Storage tiers and read histogram; either may be null.
    /// </summary>
    public class DetailedStorageLayer : Section
    {
        public StorageShowAll StorageShowAll { get; set; }
        public ReadHistogramVerifyStatistics ReadHistogramVerifyStatistics { get; set; }
    }
}
