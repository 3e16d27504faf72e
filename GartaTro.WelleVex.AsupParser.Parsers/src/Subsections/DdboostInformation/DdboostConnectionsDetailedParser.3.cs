/*
 * Turns DD Boost connection output into either a message or two tables. Parse calls ParseMessage
 * first. Only when that message is blank does it cut out the Clients block and the Group-name
 * block and hand each to IndentedTableBuilder, so a non-blank message and tables never come back
 * together. The raw ingest is kept as Body in every case.
 */
using System.Data;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostConnectionsDetailedParser : ParserBase<DdboostConnectionsDetailed>
    {
        public DdboostConnectionsDetailedParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostConnectionsDetailed Parse()
        {
            var message = ParseMessage();
            DataTable clientsTable = null;
            DataTable clientConnectionsTable = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                // Captures the lines after a "Clients:" line up to the first blank line; group 1
                // leaves out the label line.
                var clientsData = Regex.Match(ingest, @"(?s)(?:Clients:\n)(.+?)\n{2}");
                // Greedy, so the capture runs from the first "Group-name" up to the last "Total
                // Connections" in the input, without that label.
                var clientConnectionsData = Regex.Match(ingest, @"(?s)(Group-name.*)(?:Total\sConnections)");

                if (!string.IsNullOrWhiteSpace(clientsData.Value))
                {
                    clientsTable = IndentedTableBuilder.Build(clientsData.Groups[1].Value);
                }

                if (!string.IsNullOrWhiteSpace(clientConnectionsData.Value))
                {
                    clientConnectionsTable = IndentedTableBuilder.Build(clientConnectionsData.Groups[1].Value);
                }
            }

            // The message goes out as returned; it is not set to null when blank.
            var ddboostConnectionsDetailed = new DdboostConnectionsDetailed
            {
                Id = id,
                Body = ingest,
                Message = message,
                ClientsTable = clientsTable,
                ClientConnectionsTable = clientConnectionsTable
            };

            return ddboostConnectionsDetailed;
        }

        /// <summary>
        /// A single-line ingest is returned whole, since \A.+\Z cannot cross a line break other
        /// than one at the very end. Otherwise the first line containing " getting" is used, along
        /// with any asterisks before it. When neither pattern matches, Strip is applied to an empty
        /// value.
        /// </summary>
        private string ParseMessage()
        {
            var messageMatch = Regex.Match(ingest, @"\A.+\Z");
            var errorMessageMatch = Regex.Match(ingest, @"(\** getting.+)");

            if (!string.IsNullOrEmpty(messageMatch.Value))
            {
                return messageMatch.Value.Strip();
            }

            return errorMessageMatch.Value.Strip();
        }
    }
}
