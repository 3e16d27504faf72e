/*
 * Reads the daily consumption section into a table. If a line containing 'calling ' is present,
 * that line becomes the message and no table is built. Header words sit on the line just after the
 * first dashed rule. Rows follow a later rule up to a blank line, and both headers and rows are
 * split on whitespace.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Data;
using System.Text.RegularExpressions;
using System.Linq;
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    using AdditionalInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;

    public class DailyConsumptionParser : ParserBase<AdditionalInformation.DailyConsumption>
    {
        public DailyConsumptionParser(string id, string ingest) : base(id, ingest) { }

        public override AdditionalInformation.DailyConsumption Parse()
        {
            var messageMatch = Regex.Match(ingest, @"calling .*");
            DataTable table = null;
            if(string.IsNullOrEmpty(messageMatch.Value))
            {
                // This token pattern cannot span a space, so each header word becomes its own
                // column.
                var columnsNameMatches = Regex.Matches(Regex.Match(ingest, @"-{2,}.*\n(.*)").Groups[1].Value, @"[\w*(\#]+");
                if (columnsNameMatches.Count != 0)
                {
                    // The greedy .+ picks the last rule that has a blank line somewhere after it.
                    // Rows are the lines from that rule to the first blank line.
                    var rowMatches = Regex.Matches(Regex.Match(ingest,@"(?ms)-{2,}\n.+-{2,}$\n(.*?)\n\n").Groups[1].Value, @"(?m)^(.+)$");
                    table = BuildTable(columnsNameMatches, rowMatches);
                }
            }


            // Message is the empty string, not null, when no 'calling ' line exists.
            return new AdditionalInformation.DailyConsumption
            {
                Id = this.id,
                Body = this.ingest,
                Message = messageMatch.Value,
                Table = table
            };
        }
        
        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();
            foreach (Match element in columnsName)
            {
                table.Columns.Add(element.ToString());
            }
            foreach (Match rowMatch in rowMatches)
            {
                // Cells split on any whitespace, so each cell is a single word (words past the last
                // column are joined into it), stripped before it is stored.
                var rowValues = (Regex.Matches(rowMatch.Value, @"([^\s]+)")
                    .Cast<Match>().Select(x => x.Value.Strip())).ToArray();
                if (rowValues.Length > table.Columns.Count)
                    rowValues = rowValues.Take(table.Columns.Count - 1)
                        .Concat(new[] { string.Join(" ", rowValues.Skip(table.Columns.Count - 1)) }).ToArray();
                table.Rows.Add(rowValues);
            }
            return table;
        }
    }
}
