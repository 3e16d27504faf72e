/*
 * Hands the whole Storage-Unit BoostFS block to IndentedTableBuilder and stores the text with that
 * table. The table is null when the block lacks two dashed rule lines or has no rows.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostStorageUnitShowTypeBoostFsParser : ParserBase<DdboostStorageUnitShowTypeBoostFs>
    {
        public DdboostStorageUnitShowTypeBoostFsParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostStorageUnitShowTypeBoostFs Parse()
        {
            var table = IndentedTableBuilder.Build(ingest);

            var section = new DdboostStorageUnitShowTypeBoostFs
            {
                Id = id,
                Body = ingest,
                Table = table
            };

            return section;
        }
    }
}
