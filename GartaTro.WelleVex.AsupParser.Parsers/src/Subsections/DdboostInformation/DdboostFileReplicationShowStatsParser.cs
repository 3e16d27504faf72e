/*
 * Parses the file-replication statistics section into per-file data transfer tables and an image
 * transfer history table. Status messages take the place of tables when the section reports a
 * problem. A DD Boost is not line stops everything. A four-asterisk line stops only the data
 * transfer tables. A No file or Traceback line stops only the image table. Each message passes
 * through Strip before Parse checks it for null.
 */
using GartaTro.WelleVex.AsupParser.Core;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class DdboostFileReplicationShowStatsParser : ParserBase<DdboostInformation.DdboostFileReplicationShowStats>
    {
        public DdboostFileReplicationShowStatsParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.DdboostFileReplicationShowStats Parse()
        {
            var message = ParseMessage();
            string fileSystemMessage = null;
            string imageTransferHistoryMessage = null;
            Dictionary<string, DataTable> dataTransferHistory = null;
            DataTable imageTransferHistoryTable = null;

            if (message == null)
            {
                fileSystemMessage = ParseFileSystemMessage();
                // The data and image branches are independent, so one can give a table while the
                // other gives a message.
                dataTransferHistory = fileSystemMessage == null ? ParseDataTransferHistoryTables() : null;

                imageTransferHistoryMessage = ParseImageTransferHistoryMessage();
                imageTransferHistoryTable = imageTransferHistoryMessage == null ? ParseImageTransferHistoryTable() : null;
            }

            return new DdboostInformation.DdboostFileReplicationShowStats
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                FileSystemMessage = fileSystemMessage,
                ImageTransferHistoryMessage = imageTransferHistoryMessage,
                DataTransferHistoryTables = dataTransferHistory,
                ImageTransferHistoryTable = imageTransferHistoryTable
            };
        }

        private string ParseMessage()
        {
            var messageMatch = Regex.Match(ingest, @"DD Boost is not.+").Value;

            return messageMatch.Strip();
        }

        private string ParseFileSystemMessage()
        {
            var fileSystemMessageMatch = Regex.Match(ingest, @"\*{4}.+").Value;

            return fileSystemMessageMatch.Strip();
        }

        private string ParseImageTransferHistoryMessage()
        {
            var imageTransferHistoryMessageMatch = Regex.Match(ingest, @"No file.*|Traceback.*").Value;

            return imageTransferHistoryMessageMatch.Strip();
        }

        private Dictionary<string, DataTable> ParseDataTransferHistoryTables()
        {
            // Each match pairs the quoted name after a File-replication Data header with the block
            // below it, up to the first blank line. The lazy .+? stops at the first colon, space
            // and quote.
            var dtHistoryMatches = Regex.Matches(ingest, "(?s)File-replication Data .+?: \"(.+?)\"\n(.+?)\n{2}");
            if (dtHistoryMatches.Count == 0)
            {
                // Returns null rather than an empty dictionary when no header is found.
                return null;
            }

            var dataTransferHistoryTables = new Dictionary<string, DataTable>();
            foreach (Match match in dtHistoryMatches)
            {
                if (match.Groups.Count != 3)
                {
                    continue;
                }

                DataTable dtHistoryTable = null;
                if (!string.IsNullOrEmpty(match.Groups[2].Value))
                {
                    dtHistoryTable = IndentedTableBuilder.Build(match.Groups[2].Value);
                }

                var dataTransferHistoryKey = match.Groups[1].Value;

                // Dictionary.Add throws ArgumentException when two headers quote the same name.
                dataTransferHistoryTables.Add(dataTransferHistoryKey, dtHistoryTable);
            }
            return dataTransferHistoryTables;
        }

        private DataTable ParseImageTransferHistoryTable()
        {
            DataTable table = null;
            // Group 1 is everything from after the header line to the end of the text. Without a
            // header it is empty, so no column tokens are found and the method returns null.
            var imageTransferHistoryMatches = Regex.Match(ingest, @"(?s)File-replication Image Transfer History for.+?\n(.+)");

            // Column names come from the first line after the header. A token has two or more
            // characters and at most one inner space.
            var columnsNameMatches = Regex.Matches(Regex.Match(imageTransferHistoryMatches.Groups[1].Value, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnsNameMatches.Count == 0)
            {
                return table;
            }
            // The capture is lazy, so rows stop at the first dashed rule or blank line after the
            // header rule, whichever comes first.
            var imageTransferRows = Regex.Matches(Regex.Match(imageTransferHistoryMatches.Groups[1].Value, @"(?ms)-{2,}$\n(.*?)(\n-{2,}|\n\n)").Groups[1].Value, @"(?m)^(.+)$");

            table = BuildImageTransferHistoryTable(columnsNameMatches, imageTransferRows);

            return table;
        }

        private DataTable BuildImageTransferHistoryTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();
            foreach (Match m in columnNameMatches)
            {
                table.Columns.Add(m.ToString());
            }
            foreach (Match rowMatch in rowMatches)
            {
                // As in the option tables, each cell goes through Strip before it is stored.
                var rowValues = (Regex.Matches(rowMatch.ToString(), @"[^\s]+(?:\s[^\s]+)*(?:\s)?").Cast<Match>().Select(x => x.Value.Strip())).ToArray();
                table.Rows.Add(rowValues);
            }
            return table;
        }
    }
}
