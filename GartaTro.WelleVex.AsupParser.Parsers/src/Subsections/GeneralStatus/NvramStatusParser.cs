/*
 * Returns either an error message or the NVRAM battery table, chosen by whether a "****" line is
 * present.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class NvramStatusParser : ParserBase<NvramStatus>
    {
        public NvramStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override NvramStatus Parse()
        {
            var bodyMatches = Regex.Match(ingest, @"(?s)(?:NVRAM\sBatteries:)\n(.*)");
            // The greedy .+ followed by [^\s] ends the match on the last non-whitespace character
            // of the line, so trailing spaces are left out.
            var error = Regex.Match(ingest, @"\*{4}.+[^\s]").Value;
            var table = default(System.Data.DataTable);

            if (string.IsNullOrWhiteSpace(error))
            {
                error = null;
                // The table is built from everything after the "NVRAM Batteries:" line to the end
                // of the input. If that heading is absent, the builder gets an empty string.
                table = IndentedTableBuilder.Build(bodyMatches.Groups[1].Value);
            }

            return new NvramStatus()
            {
                Id = id,
                Body = ingest,
                Message = error,
                NvramBatteries = table
            };
        }
    }
}
