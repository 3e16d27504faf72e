/*
 * Turns a configuration section into either a message, when the fixed "no libraries found" phrase
 * appears, or a table built by IndentedTableBuilder.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics
{
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    /// <summary>
    /// Parser of sub-section VTL config
    /// </summary>
    public class VtlConfigurationParser : ParserBase<VtlConfiguration>
    {
        /// <inheritdoc />
        public VtlConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override VtlConfiguration Parse()
        {
            string message = null;
            System.Data.DataTable table = null;
            // A null or empty text leaves both Message and Table null.
            if (!string.IsNullOrEmpty(this.ingest))
            {
                // When the phrase is absent, the match is empty and the whole text goes to
                // IndentedTableBuilder instead.
                message = Regex.Match(this.ingest, @"no libraries found").Value.Strip();
                if (string.IsNullOrEmpty(message))
                {
                    table = IndentedTableBuilder.Build(this.ingest);
                }
            }

            return new VtlConfiguration { Id = this.id, Body = this.ingest, Message = message, Table = table };
        }
    }
}
