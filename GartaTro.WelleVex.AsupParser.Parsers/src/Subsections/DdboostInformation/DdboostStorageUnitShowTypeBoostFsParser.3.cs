/*
 * Reads DD Boost storage-unit output into either a one-line message or a table. A blank message is
 * set to null, and ParseTable then cuts the leading block of text and leaves column and row
 * splitting to IndentedTableBuilder.
 */
using System.Data;
using System.Text.RegularExpressions;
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
            var message = ParseMessage();
            DataTable dataTable = null;
            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                dataTable = ParseTable();
            }         

            var ddboostStorageUnitShowTypeBoostFs = new DdboostStorageUnitShowTypeBoostFs
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = dataTable
            };

            return ddboostStorageUnitShowTypeBoostFs;
        }

        private string ParseMessage()
        {
            // Only a single-line input matches, so any multi-line output is treated as table text.
            var message = Regex.Match(ingest, @"\A.+\Z").Value;
            
            return message;
        }

        private DataTable ParseTable()
        {
            DataTable dataTable = null;
            // Matches from the start through the end of the second line that starts with two or
            // more dashes, for example a header, a rule, the rows and a closing rule. Lines after
            // that second rule are not passed on.
            var resultString = Regex.Match(ingest, @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}");
            if (!string.IsNullOrEmpty(resultString.Value))
            {
                dataTable = IndentedTableBuilder.Build(resultString.Value);
            }

            return dataTable;
        }
    }
}
