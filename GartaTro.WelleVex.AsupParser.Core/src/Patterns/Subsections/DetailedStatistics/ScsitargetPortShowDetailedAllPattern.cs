/*
 * PropertiesBlock runs from System Address: to the first blank line, and KeyValue splits each line
 * at its first colon.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class ScsitargetPortShowDetailedAllPattern
    {
        public const string Message         = @"\A.*(?:\n.*)?\Z";
        public const string PropertiesBlock = @"(?s)System Address:.*?\n\s*\n";
        public const string KeyValue        = @"(.+?):(.*)";
    }
}
