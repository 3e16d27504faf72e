/*
 * Reads the interface group configuration section into a configuration table and a
 * group-to-interfaces table, or into a one-line message when the section is only a note. Both
 * blocks are found by regex. ParseTable splits each block into a header line and the rows between
 * dashed rules, and BuildTable then makes the DataTable.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation
{
    using DdboostInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;

    public class IfgroupShowConfigParser : ParserBase<DdboostInformation.IfgroupShowConfig>
    {
        public IfgroupShowConfigParser(string id, string ingest) : base(id, ingest) { }

        public override DdboostInformation.IfgroupShowConfig Parse()
        {
            var message = ParseMessage();
            DataTable configTable = null;
            DataTable interfacesTable = null;

            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                try
                {
                    // Only the first dashed-rule block is used as the configuration table.
                    var configMatchers = Regex.Matches(ingest, @"(?ms)((?:.+?(?:^-{2,}).+?$){2})\n*");
                    // This pattern runs with a five-second timeout.
                    var interfacesMatches = Regex.Matches(ingest, @"Group-name\s+Status\s+Interfaces\s*\n[- ][-\s]*\n(?:.*\n)*?[- ]+\s+-*", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

                    // MatchCollection is evaluated lazily, so the regexes really run at these
                    // Count checks. A timeout in the interfaces search therefore arrives after
                    // configTable is already set.
                    if (configMatchers.Count != 0)
                    {
                        configTable = ParseTable(configMatchers[0].Groups[1].Value);
                    }

                    if (interfacesMatches != null && interfacesMatches.Count != 0)
                    {
                        if (interfacesMatches[0].Groups[0] != null)
                        {
                            interfacesTable = ParseTable(interfacesMatches[0].Groups[0].Value);
                        }
                    }
                }
                catch (RegexMatchTimeoutException ex)
                {
                    // On a timeout the exception message goes to the console, and the record is
                    // still returned with whatever tables were built.
                    Console.WriteLine(ex.Message);
                }
            }

            return new DdboostInformation.IfgroupShowConfig
            {
                Id = this.id,
                Body = this.ingest,
                Message = message,
                ConfigTable = configTable,
                InterfacesTable = interfacesTable
            };
        }

        private string ParseMessage()
        {
            var messageMatch = Regex.Match(ingest, @"\A.+\Z");
            return messageMatch.Value;
        }

        private DataTable ParseTable(string tableText)
        {
            var columnsNameMatches = Regex.Matches(Regex.Match(tableText, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
            // The capture is greedy, so rows are the non-empty lines between the first rule that
            // ends its line and the last rule in the block.
            var rowMatches = Regex.Matches(Regex.Match(tableText, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");

            return BuildTable(columnsNameMatches, rowMatches);
        }

        private DataTable BuildTable(MatchCollection columnsName, MatchCollection rowMatches)
        {
            // A block with no row lines yields null even when headers were found.
            if (rowMatches.Count == 0)
                return null;

            DataTable table = new DataTable();
            foreach (Match element in columnsName)
            {
                table.Columns.Add(element.ToString());
            }
            foreach (Match rowMatch in rowMatches)
            {
                var rowValues = (Regex.Matches(rowMatch.Value, @"[^\s]+(?:\s[^\s]+)*(?:\s)?")
                    .Cast<Match>().Select(x => x.Value.Strip())).ToArray();

                table.Rows.Add(rowValues);
            }
            return table;
        }
    }
}
