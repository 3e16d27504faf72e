/*
 * Turns the detailed DD Boost connections section into a clients table and a per-group connections
 * table. When the section is only a note, it becomes a status message instead. ParseMessage
 * decides first, and the two regexes run only when its result is blank. IndentedTableBuilder
 * builds each table from the block its regex captured.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class DdboostConnectionsDetailedParser : ParserBase<DdboostInformation.DdboostConnectionsDetailed>
    {
        public DdboostConnectionsDetailedParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.DdboostConnectionsDetailed Parse()
        {
            var message = ParseMessage();
            DataTable clientTable = null;
            DataTable connectionsTable = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                // Captures the block after Clients: up to the first blank line, without the label.
                var clientsMatch = Regex.Match(ingest, @"(?s)(?:Clients:\n)(.+?)\n{2}");
                // The capture is greedy, so the block runs from Group-name to the last Total
                // Connections, which is itself left out.
                var connectionsMatch = Regex.Match(ingest, @"(?s)(Group-name.*)(?:Total\sConnections)");

                if (!string.IsNullOrWhiteSpace(clientsMatch.Value))
                {
                    clientTable = IndentedTableBuilder.Build(clientsMatch.Groups[1].Value);
                }

                if (!string.IsNullOrWhiteSpace(connectionsMatch.Value))
                {
                    connectionsTable = IndentedTableBuilder.Build(connectionsMatch.Groups[1].Value);
                }
            }

            return new DdboostInformation.DdboostConnectionsDetailed
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                ClientsTable = clientTable,
                ClientConnectionsTable = connectionsTable
            };
        }

        private string ParseMessage()
        {
            // This matches only when the whole text is one line, with an optional trailing
            // newline. Otherwise the fallback looks for a line holding 'getting' after any
            // asterisks and a space.
            var messageMatch = Regex.Match(ingest, @"\A.+\Z");
            var messageMatch2 = Regex.Match(ingest, @"(\** getting.+)");

            if (!string.IsNullOrEmpty(messageMatch.Value))
                return messageMatch.Value.Strip();

            return messageMatch2.Value.Strip();
        }
    }
}
