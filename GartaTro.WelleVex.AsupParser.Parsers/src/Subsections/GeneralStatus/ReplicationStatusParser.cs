/*
 * Reads replication status as an optional "****" message plus one key/value dictionary for each
 * CTX block. Parse splits the text into blocks, and ParseStats hands each block to
 * KeyValueBuilder.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class ReplicationStatusParser : ParserBase<ReplicationStatus>
    {
        public ReplicationStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override ReplicationStatus Parse()
        {
            // Message is the trimmed "****" line, or an empty string when there is none.
            var errorMatch = Regex.Match(ingest, @"\*{4}.+");
            // Each block runs from "CTX:" lazily up to the next "CTX", with or without a colon, or
            // to the end of the input.
            var statsMatches = Regex.Matches(ingest, @"(?s)(CTX:.+?)(?=CTX|\Z)");
            var stats = ParseStats(statsMatches);

            return new ReplicationStatus()
            {
                Id = id,
                Body = ingest,
                Message = errorMatch.Value.Trim(),
                Stats = stats
            };
        }

        private List<Dictionary<string, string>> ParseStats(MatchCollection statsMatches)
        {
            if (statsMatches.Count == 0) { return null; }
            var list = new List<Dictionary<string, string>>();

            foreach (Match statMatch in statsMatches)
            {
                // Per line, the key is the text before the first colon. Spaces and tabs after the
                // colon are skipped, and the lookbehind keeps trailing whitespace out of the
                // value, so "CTX:  2  " gives "CTX" and "2".
                var dict = KeyValueBuilder.Build(statMatch.Value, @"(?m)^(.+?):[ \t]*(.*)(?<!\s)");
                list.Add(dict);
            }

            return list;
        }
    }
}
