/*
 * DG takes text from DG:dg0 up to the word Array on that line, and Options takes the token after
 * Options:.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStorageLayer
{
    public static class ReadHistogramVerifyStatisticsPattern
    {
        public const string DG       = @"DG:dg0.*?(?=\bArray\b)";
        public const string Options  = @"Options:([^\s]+)";
    }
}
