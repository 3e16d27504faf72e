/*
 * Reads the boostfs storage unit section as a one-line message, or otherwise hands its dashed-rule
 * block to IndentedTableBuilder.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class DdboostStorageUnitShowTypeBoostFsParser : ParserBase<DdboostInformation.DdboostStorageUnitShowTypeBoostFs>
    {
        public DdboostStorageUnitShowTypeBoostFsParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.DdboostStorageUnitShowTypeBoostFs Parse()
        {
            var message = ParseMessage();
            DataTable table = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                table = ParseTable();
            }

            return new DdboostInformation.DdboostStorageUnitShowTypeBoostFs
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                Table = table
            };
        }

        private string ParseMessage()
        {
            // Matches only a single-line section. Parse turns a blank result into null and then
            // parses the table.
            var matches = Regex.Match(ingest, @"\A.+\Z");
            return matches.Value;
        }

        private DataTable ParseTable()
        {
            DataTable table = null;

            // The lazy prefix lets the match start at position zero. The block therefore runs from
            // the top of the section, including lines above the header, to the end of the second
            // line starting with two dashes. Without two such lines the table stays null.
            var tableMatch = Regex.Match(ingest, @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}");
            if (!string.IsNullOrEmpty(tableMatch.Value))
            {
                table = IndentedTableBuilder.Build(tableMatch.Value);
            }

            return table;
        }
    }
}
