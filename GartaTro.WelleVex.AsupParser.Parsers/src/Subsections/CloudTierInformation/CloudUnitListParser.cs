/*
 * Hands the whole cloud unit list section to IndentedTableBuilder as a single table, with no
 * message handling.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.CloudTierInformation
{
    using CloudTierInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation;

    public class CloudUnitListParser : ParserBase<CloudTierInformation.CloudUnitList>
    {
        public CloudUnitListParser(string id, string ingest) : base(id, ingest) { }

        public override CloudTierInformation.CloudUnitList Parse()
        {
            // A null, empty or whitespace-only section gives a null Table without calling the
            // builder. Body still keeps the raw text.
            return new CloudTierInformation.CloudUnitList
            {
                Id = this.id,
                Body = this.ingest,
                Table = string.IsNullOrWhiteSpace(this.ingest) ? null : BuildTable()
            };
        }

        private DataTable BuildTable()
        {
            return IndentedTableBuilder.Build(ingest);
        }
    }
}
