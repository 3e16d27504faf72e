/*
 * Wraps the snapshot summary as a single IndentedTableBuilder table. Empty text, which is also
 * what a missing section produces, gives a null Table without calling the builder.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    public class SnapshotsSummaryParser : ParserBase<SnapshotsSummary>
    {
        public SnapshotsSummaryParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override SnapshotsSummary Parse()
        {
            var section = new SnapshotsSummary
            {
                Id = id,
                Body = ingest,
                Table = string.IsNullOrEmpty(ingest) ? null : IndentedTableBuilder.Build(ingest)
            };

            return section;
        }
    }
}
