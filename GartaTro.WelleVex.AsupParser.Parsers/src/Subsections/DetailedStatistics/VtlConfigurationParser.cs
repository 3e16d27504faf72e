/*
 * Returns either the "no libraries found" notice or a table of the VTL setup built by
 * IndentedTableBuilder.
 */
using System;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    public class VtlConfigurationParser : ParserBase<VtlConfiguration>
    {
        public VtlConfigurationParser(string id, string ingest) : base(id, ingest) { }

        public override VtlConfiguration Parse()
        {
            var message = null as String;
            var vtlConfigurationTable = default(System.Data.DataTable);

            // A null or empty ingest leaves both Message and Table null.
            if (!string.IsNullOrEmpty(this.Ingest))
            {
                // Only this exact phrase becomes the message. Any other content, including other
                // notices, is handed to the table builder.
                message = Regex.Match(this.Ingest, @"no libraries found").Value.Strip();

                if (string.IsNullOrEmpty(message))
                {
                    vtlConfigurationTable = IndentedTableBuilder.Build(this.Ingest);
                }
            }

            return new VtlConfiguration
            {
                Id = Id,
                Body = Ingest,
                Message = message,
                Table = vtlConfigurationTable
            };
        }
    }
}
