/*
 * Extracts the route-table block from the detailed network text and passes it to
 * NetRouteShowTablesParser; that result is the only subsection stored.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedNetworkLayer;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedNetworkLayerParser : ParserBase<DetailedNetworkLayer>
    {
        public DetailedNetworkLayerParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DetailedNetworkLayer Parse()
        {
            var netRouteShowTables = ParseNetRouteShowTables();

            var section = new DetailedNetworkLayer
            {
                Id = id,
                Body = ingest,
                NetRouteShowTables = netRouteShowTables
            };

            return section;
        }

        private NetRouteShowTables ParseNetRouteShowTables()
        {
            // The heading is followed by a lazy skip through its first blank line. The greedy body
            // then runs to the newline before the last Net Troubleshooting Duplicate-IP heading,
            // and the match fails if no such heading follows.
            var m = Regex.Match(ingest,
                @"(?s)(Net\sRoute\sShow\sTables)(?:.+?\n{2})(.+)\n(?:Net\sTroubleshooting\sDuplicate-IP)");
            var id = m.Groups[1].Value;
            var text = m.Groups[2].Value;

            var parser = new NetRouteShowTablesParser(id, text);

            return parser.Parse();
        }
    }
}
