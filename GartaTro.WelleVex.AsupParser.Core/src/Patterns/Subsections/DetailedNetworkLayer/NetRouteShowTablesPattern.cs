/*
 * MainTable cuts out the kernel routing table ahead of Routing rules. HeaderAndBody splits its
 * first line from the rest, and column names and row values are single whitespace-free tokens.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedNetworkLayer
{
    public static class NetRouteShowTablesPattern
    {
        public const string HeaderAndBody   = @"(?s)(\A.*?)\n(.*)";
        public const string ColumnNames     = @"[\w*(\#][\w%*)\#-]+";
        public const string MainTable       = @"(?s)(?:Kernel\sIP\srouting\stable\n)(.+?)(?:\s{2,}Routing\srules)";
        public const string Row             = TablePattern.Row;
        public const string RowValues       = @"([^\s][^\s]*)";
    }
}
