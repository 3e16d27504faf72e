/*
 * Splits replication status output into a message line and a list of key-value blocks, one per
 * "CTX:" entry. ParseStats runs KeyValueBuilder over each block.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    /// <summary>
    /// Parser of sub-section replication status
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{ReplicationStatus}" />
    public class ReplicationStatusParser : ParserBase<ReplicationStatus>
    {
        /// <inheritdoc />
        public ReplicationStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override ReplicationStatus Parse()
        {
            // The message is the first line part starting at four asterisks, up to the end of that
            // line. It is empty when there is none.
            string message = Regex.Match(this.ingest, @"\*{4}.+").Value;
            // A block ends where the next "CTX" occurs, with or without a colon, or at the end of
            // the text.
            MatchCollection statsMatches = Regex.Matches(this.ingest, @"(?s)(CTX:.+?)(?=CTX|\Z)");
            List<Dictionary<string, string>> stats = this.ParseStats(statsMatches);

            return new ReplicationStatus { Id = this.id, Body = this.ingest, Message = message.Trim(), Stats = stats };
        }

        private List<Dictionary<string, string>> ParseStats(MatchCollection statsMatches)
        {
            // No blocks gives null, not an empty list.
            if (statsMatches.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, string>> stats = new List<Dictionary<string, string>>();
            foreach (Match statsMatch in statsMatches)
            {
                // On each line, the key is the text before the first colon and the value is the
                // rest. Spaces and tabs after the colon, and trailing whitespace, are left out of
                // the value. Lines without a colon do not match.
                Dictionary<string, string> statSummary = KeyValueBuilder.Build(statsMatch.Value, @"(?m)^(.+?):[ \t]*(.*)(?<!\s)");

                stats.Add(statSummary);
            }

            return stats;
        }
    }
}
