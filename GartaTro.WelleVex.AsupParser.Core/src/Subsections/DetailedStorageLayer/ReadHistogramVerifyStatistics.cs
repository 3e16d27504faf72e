/*
 * Keeps only the options text, as a string.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer
{
    public class ReadHistogramVerifyStatistics : Subsection
    {
        public string Options { get; set; }
    }
}
