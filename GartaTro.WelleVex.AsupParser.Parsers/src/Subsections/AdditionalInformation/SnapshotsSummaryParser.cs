/*
 * Wraps a snapshot summary section and builds its table from the whole text. An empty text gives a
 * null table without calling the builder, and the builder itself may still return null when it
 * reads no rows.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.AdditionalInformation
{
    public class SnapshotsSummaryParser : 
        ParserBase<SnapshotsSummary>
    {
        public SnapshotsSummaryParser(string id, string ingest) : 
            base(id, ingest)
        { }

        public override SnapshotsSummary Parse()
        {
            return new SnapshotsSummary
            {
                Id = id,
                Body = ingest,
                Table =
                    string.IsNullOrEmpty(ingest) ?
                    null :
                    IndentedTableBuilder.Build(ingest)
            };
        }
    }
}
