/*
 * Holds the mtree compression tables and the two container counters. Both counters are kept as
 * strings.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class DetailedFilesystemLayer : Section
    {
        public MtreeShowCompression MtreeShowCompression { get; set; }
        public string MaxContainers { get; set; }
        public string FreeContainers { get; set; }
    }
}
