/*
 * Parses DD Boost file-replication statistics into messages and tables. If ParseMessage finds a
 * "DD Boost is not" line, nothing else is read. Otherwise a "****" line takes the place of the
 * data transfer history tables, and separately a "No file" or "Traceback" line takes the place of
 * the image transfer history table. The data transfer history is a dictionary of
 * IndentedTableBuilder tables keyed by quoted names; the image history is one table cut from
 * column-aligned text. Each section is gated by a null check, so what Strip returns when there is
 * no match decides whether that section is parsed.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    public class DdboostFileReplicationShowStatsParser : ParserBase<DdboostFileReplicationShowStats>
    {
        public DdboostFileReplicationShowStatsParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostFileReplicationShowStats Parse()
        {
            var message = ParseMessage();
            string fileSystemMessage = null;
            string imageTransferHistoryMessage = null;
            Dictionary<string, DataTable> dataTransferHistoryTables = null;
            DataTable imageTransferHistoryTable = null;

            if (message == null)
            {
                fileSystemMessage = ParseFileSystemMessage();
                if (fileSystemMessage == null)
                {
                    dataTransferHistoryTables = ParseDataTransferHistoryTables();
                }

                // Runs whether or not a file system message was found, so both messages can be set
                // together.
                imageTransferHistoryMessage = ParseImageTransferHistoryMessage();

                if (imageTransferHistoryMessage == null)
                {
                    imageTransferHistoryTable = ParseImageTransferHistoryTable();
                }
            }

            var ddboostShowConfiguration = new DdboostFileReplicationShowStats
            {
                Id = id,
                Body = ingest,
                Message = message,
                FileSystemMessage = fileSystemMessage,
                ImageTransferHistoryMessage = imageTransferHistoryMessage,
                DataTransferHistoryTables = dataTransferHistoryTables,
                ImageTransferHistoryTable = imageTransferHistoryTable
            };

            return ddboostShowConfiguration;
        }

        private string ParseMessage()
        {
            var message = Regex.Match(ingest, @"DD Boost is not.+").Value.Strip();
            
            return message;
        }

        private string ParseFileSystemMessage()
        {
            var message = Regex.Match(ingest, @"\*{4}.+").Value.Strip();

            return message;
        }

        private string ParseImageTransferHistoryMessage()
        {
            var message = Regex.Match(ingest, @"No file.*|Traceback.*").Value.Strip();

            return message;
        }

        private Dictionary<string, DataTable> ParseDataTransferHistoryTables()
        {
            // Each match takes the quoted text after a "File-replication Data ...:" header as the
            // key, and the lines below it up to the first blank line as the table body.
            var matchCollection = Regex.Matches(ingest, @"(?s)File-replication Data .+?: ""(.+?)""\n(.+?)\n{2}");
            if (matchCollection.Count == 0)
            {
                return null;
            }

            var data = new Dictionary<string, DataTable>();

            foreach (Match match in matchCollection)
            {
                if (match.Groups.Count != 3)
                {
                    continue;
                }

                DataTable dataTable = null;
                if (!string.IsNullOrEmpty(match.Groups[2].Value))
                {
                    dataTable = IndentedTableBuilder.Build(match.Groups[2].Value);
                }

                string key = match.Groups[1].Value; 

                // Dictionary.Add throws if two headers carry the same quoted name.
                data.Add(key, dataTable);
            }

            return data;
        }

        private DataTable ParseImageTransferHistoryTable()
        {
            DataTable dataTable = null;
            // Group 1 holds everything after the header line to the end of the input. With no
            // header it is empty, so no columns are found and the table stays null.
            var resultString = Regex.Match(ingest, @"(?s)File-replication Image Transfer History for.+?\n(.+)");

            // Column names come from the first line of that text; one space joins two words into
            // one name, and a wider gap separates names.
            var columnNameMatches = Regex.Matches(Regex.Match(resultString.Groups[1].Value, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            if (columnNameMatches.Count != 0)
            {
                // Lazy: rows stop at the first following rule or blank line, so output after the
                // table is not read as rows.
                var rowMatches = Regex.Matches(Regex.Match(resultString.Groups[1].Value, @"(?ms)-{2,}$\n(.*?)(\n-{2,}|\n\n)").Groups[1].Value, @"(?m)^(.+)$");
                dataTable = BuildImageTransferHistoryTable(columnNameMatches, rowMatches);
            }

            return dataTable;
        }

        private DataTable BuildImageTransferHistoryTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
        {
            // Column names with no data rows give null, not an empty table.
            if(rowMatches.Count == 0)
            {
                return null;
            }

            var dataTable = new DataTable();

            foreach (Match match in columnNameMatches)
            {
                dataTable.Columns.Add(match.ToString());
            }

            foreach (Match match in rowMatches)
            {
                var rowMatch = Regex.Matches(match.ToString(), @"([^\s]+\s?[^\s]*)").Cast<Match>()
                    .Select(x => x.Value.Strip()).ToArray();

                dataTable.Rows.Add(rowMatch);
            }

            return dataTable;
        }
    }
}
