/*
 * Pulls the route tables subsection out of the network layer text and passes it to its own parser.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedNetworkLayer;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedNetworkLayerParser :
        ParserBase<DetailedNetworkLayer>
    {
        public DetailedNetworkLayerParser(string id, string ingest) : 
            base(id, ingest) { }

        public override DetailedNetworkLayer Parse()
        {
            var netRouteShowTables = ParseNetRouteShowTables();

            return new DetailedNetworkLayer
            {
                Id = id,
                Body = ingest,
                NetRouteShowTables = netRouteShowTables
            };
        }

        private NetRouteShowTables ParseNetRouteShowTables()
        {
            // Everything from the heading to the first blank line is skipped. The greedy body then
            // runs to the last newline before a "Net Troubleshooting Duplicate-IP" heading, so if
            // that heading appears more than once the body reaches the last one. Without it, id
            // and body are empty.
            var bodyPattern =
                @"(?s)(Net\sRoute\sShow\sTables)(?:.+?\n{2})(.+)\n" +
                @"(?:Net\sTroubleshooting\sDuplicate-IP)";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new NetRouteShowTablesParser(id, body).Parse();
        }
    }
}
