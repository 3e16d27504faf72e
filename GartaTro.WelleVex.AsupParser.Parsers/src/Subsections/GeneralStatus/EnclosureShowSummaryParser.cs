/*
 * Builds one table from the enclosure summary text.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class EnclosureShowSummaryParser : ParserBase<EnclosureShowSummary>
    {
        public EnclosureShowSummaryParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override EnclosureShowSummary Parse()
        {
            // The whole match is used, not a group, so the text through the last "<digit>
            // enclosures present" footer goes to the builder. For "12 enclosures present", only
            // the "2" is needed for the match.
            var body = Regex.Match(ingest, @"(?s)(.*)(?:\d\senclosures\spresent)").Value;
            var table = string.IsNullOrEmpty(body) ? null : IndentedTableBuilder.Build(body);

            return new EnclosureShowSummary()
            {
                Id = id,
                Body = ingest,
                Table = table
            };
        }
    }
}
