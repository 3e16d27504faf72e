/*
 * Reads a status section as either a warning message or a table of batteries built by
 * IndentedTableBuilder.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    using System.Data;
    using System.Text.RegularExpressions;
    using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

    /// <summary>
    /// Parser of sub-section nvram status
    /// </summary>
    /// <seealso cref="GartaTro.WelleVex.AsupParser.Parsers.ParserBase{NvramStatus}" />
    public class NvramStatusParser : ParserBase<NvramStatus>
    {
        /// <inheritdoc />
        public NvramStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override NvramStatus Parse()
        {
            Match matchBatteries = Regex.Match(this.ingest, @"(?s)(?:NVRAM\sBatteries:)\n(.*)");
            // The message is the first stretch of a line running from four asterisks to that
            // line's last non-whitespace character.
            string message = Regex.Match(this.ingest, @"\*{4}.+[^\s]").Value;

            DataTable nvramBatteries = null;

            // Only when there is no such line is the battery table built, from the text after the
            // "NVRAM Batteries:" line, and the blank message becomes null. If that heading is
            // absent, an empty string is passed to the builder.
            if (string.IsNullOrWhiteSpace(message))
            {
                message = null;
                nvramBatteries = IndentedTableBuilder.Build(matchBatteries.Groups[1].Value);
            }

            return new NvramStatus { Id = this.id, Body = this.ingest, Message = message, NvramBatteries = nvramBatteries };
        }
    }
}
