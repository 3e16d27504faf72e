/*
 * Reads current alerts as either a one-line message or, when there is no message, a table built
 * from the whole text.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class CurrentAlertsParser : ParserBase<CurrentAlerts>
    {
        public CurrentAlertsParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override CurrentAlerts Parse()
        {
            var message = ParseMessage();
            var table = default(System.Data.DataTable);
            if (string.IsNullOrEmpty(message))
            {
                message = null;
                table = string.IsNullOrEmpty(ingest) ? null : IndentedTableBuilder.Build(ingest);
            }

            return new CurrentAlerts()
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = table
            };
        }

        private string ParseMessage()
        {
            // Matches "No active alerts" plus any one following character, or "****" through the
            // end of the line. With no match, Value is empty and Parse falls back to the table.
            var regex = new Regex(@"No\sactive\salerts.|\*{4}.*");
            var match = regex.Match(ingest);

            return match.Value;
        }
    }
}
