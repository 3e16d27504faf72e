/*
 * Turns a file-distribution report into age and size tables for the whole system, the active tier
 * and each cloud tier. Parse cuts the text into tier sections, splits each section at its last
 * blank line into an age part and a size part, and passes each part to BuildDataTable.
 * BuildDataTable reads a three-line header and the data rows. GetColumns prefixes column names
 * with their spanner label, and BuildTable fills in the rows. A part with no columns or no rows
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class FileDistributionParser : ParserBase<FileDistribution>
    {
        /// <summary>
        /// Static, so every instance shares it, and it holds the ingest of the most recent Parse
        /// call.
        /// </summary>
        public static string FileDistributionBody { get; set; }
        public FileDistributionParser(string id, string ingest) : base(id, ingest) { }

        public override FileDistribution Parse()
        {
            FileDistributionBody = Ingest;
            // Group 2 holds the text between "TOTAL :" and "ACTIVE TIER :". Without that marker,
            // the second alternative puts everything after "TOTAL :" in group 4.
            Match totalMatch = Regex.Match(Ingest, @"(?ms)(TOTAL :\n(.*?)(?:ACTIVE TIER :\n))|(TOTAL :\n(.*))", RegexOptions.None, TimeSpan.FromSeconds(2));           

            // The greedy group backtracks to the last position preceded by two newlines. Group 1
            // is therefore the age table up to and including the last blank line, and group 2 is
            // the size table after it. With no blank line the match fails, both groups are empty,
            // and BuildDataTable returns null.
            Match totalTablesMatch = Regex.Match(String.IsNullOrEmpty(totalMatch.Groups[2].Value) ? totalMatch.Groups[4].Value : totalMatch.Groups[2].Value, @"(?ms)(.*)(?<=\n{2})(.*)", RegexOptions.None, TimeSpan.FromSeconds(2));
            String totalAgeTable = totalTablesMatch.Groups[1].Value;
            DataTable totalAgeDataTable = BuildDataTable(totalAgeTable);
            String totalSizeTable = totalTablesMatch.Groups[2].Value;
            DataTable totalSizeDataTable = BuildDataTable(totalSizeTable);

            // Group 2 holds the text from "ACTIVE TIER :" up to "CLOUD" or the end. Without that
            // marker, group 4 takes everything after "TOTAL :".
            Match activeTierMatch = Regex.Match(Ingest, @"(?ms)(TOTAL :\n(?:.*?)(?:ACTIVE TIER :\n)(.*?)(?:CLOUD|\z))|(TOTAL :\n(.*))");

            Match activeTierTablesMatch = Regex.Match(String.IsNullOrEmpty(activeTierMatch.Groups[2].Value) ? activeTierMatch.Groups[4].Value : activeTierMatch.Groups[2].Value, @"(?ms)(.*)(?<=\n{2})(.*)");

            String activeTierAgeTable = activeTierTablesMatch.Groups[1].Value;
            DataTable activeTierAgeDataTable = BuildDataTable(activeTierAgeTable);
            String activeTierSizeTable = activeTierTablesMatch.Groups[2].Value;
            DataTable activeTierSizeDataTable = BuildDataTable(activeTierSizeTable);

            // Each match runs through six lines that begin with whitespace and a dash run, which
            // spans both the age and size tables of one tier.
            var cloudTierMatches = Regex.Matches(Ingest, @"(?ms)CLOUD TIER (.+?):\n((?:.*?(?:^\s+-{2,}).*?$){6})");
            //Group 1 :  Cloud Tier ID (example "00")
            //Group 2 :  Table of Cloud Tier (ages and data amounts in  the cloud)


            Dictionary<String, DataTable> cloudAgeDict = null;
            // Both dictionaries are created on first use, so they stay null when there are no
            // cloud tiers. A repeated tier ID makes Add throw.
            Dictionary<String, DataTable> cloudSizeDict = null;

            foreach(Match m in cloudTierMatches)
            {
                
                var cloudTablesMatch = Regex.Match(m.Groups[2].Value, @"(?ms)(.*)(?<=\n{2})(.*)");
                String cloudAgeTable = cloudTablesMatch.Groups[1].Value;
                DataTable cloudAgeDataTable = null;
                if (!String.IsNullOrEmpty(cloudAgeTable))
                {
                    cloudAgeDataTable = BuildDataTable(cloudAgeTable);
                    if (cloudAgeDict == null)
                        cloudAgeDict = new Dictionary<String, DataTable>();
                    cloudAgeDict.Add(m.Groups[1].Value, cloudAgeDataTable);
                }

                String cloudSizeTable = cloudTablesMatch.Groups[2].Value;
                DataTable cloudSizeDataTable = null;
                if (!String.IsNullOrEmpty(cloudSizeTable))
                {
                    cloudSizeDataTable = BuildDataTable(cloudSizeTable);
                    if (cloudSizeDict == null)
                        cloudSizeDict = new Dictionary<String, DataTable>();
                    cloudSizeDict.Add(m.Groups[1].Value, cloudSizeDataTable);
                }
            }




            return new FileDistribution
            {
                Id = Id,
                Body = Ingest,
                TotalAge = totalAgeDataTable,
                TotalSize = totalSizeDataTable,
                ActiveTierAge = activeTierAgeDataTable,
                ActiveTierSize = activeTierSizeDataTable,
                CloudTierAge = cloudAgeDict,
                CloudTierSize = cloudSizeDict



            };
        }

        private DataTable BuildDataTable(String tableMatch)
        {
           
                // The three lines are the spanner labels, the dash runs under them and the column
                // names. GetColumns relies on these lines being aligned by character offset.
                Match m = Regex.Match(tableMatch, @"(.*)\n(.*)\n(.*)");

                List<Match> spanners = Regex.Matches(m.Groups[1].Value, @"-+([\w|\(|\)|\/|\s]+)-+|(\w+)").Cast<Match>().ToList();
                List<Match> spannersLines = Regex.Matches(m.Groups[2].Value, @"-{2,}").Cast<Match>().ToList();
                List<Match> columns = Regex.Matches(m.Groups[3].Value, @"[^\s]+").Cast<Match>().ToList();
                if (columns.Count != 0)
                {
                    // The rows are the lines that start at the first digit after a dashed rule and
                    // stop before the first three whitespace characters that are followed by
                    // dashes.
                    MatchCollection rows = Regex.Matches(Regex.Match(Regex.Match(tableMatch, @"(?ms)(?:.*)-{2,}\n(.*)-{2,}").Groups[1].Value, @"(?ms)(\d.*?)\s{3}-{2,}").Groups[1].Value, @"(?m)^(.+)$");
                    List<String> columnNames = GetColumns(spanners, spannersLines, columns);
                    return BuildTable(columnNames, rows);
                }

                return null;
            
        }

        private List<String> GetColumns(List<Match> spanners, List<Match> spannersLines, List<Match> columns)
        {
            var result = new List<String>();
            foreach (var column in columns)
            {
                // A dash run covers a column when its character range contains the column's range.
                // For example, a column at offsets 10–14 lies under a run spanning 8–20. The whole
                // spanner match inside 8–20, dashes included, then becomes its prefix.
                var spannerLine = spannersLines.Find(s => s.Index <= column.Index && (s.Index + s.Length >= column.Index + column.Length));
                if (spannerLine != null)
                {
                    var spanner = spanners.Find(s => spannerLine.Index <= s.Index && (spannerLine.Index + spannerLine.Length >= s.Index + s.Length)).Value;
                    result.Add(string.Concat(spanner + " " + column.Value));
                }
                else
                {
                    result.Add(column.Value);
                }
            }
            return result;
        }


        private DataTable BuildTable(List<String> columnsName, MatchCollection rowMatches)
        {
            if (rowMatches.Count == 0)
            {
                return null;
            }

            DataTable dataTable = new DataTable();


            foreach (var item in columnsName)
            {
                dataTable.Columns.Add(item);
            }

            foreach (var item in rowMatches)
            {
                var value = ((Match)item).Value;
                // Words joined by single spaces stay in one match, so two or more spaces separate
                // cells. For example, "< 1 day   10" yields "< 1 day " and "10", each then passed
                // to Strip.
                var cells = Regex.Matches(value, @"((?:[^\s]+\s?)+[^\s]*)").Cast<Match>().Select(x => x.Value.Strip()).ToArray();
                dataTable.Rows.Add(cells);
            }

            return dataTable;
        }
    }
}
