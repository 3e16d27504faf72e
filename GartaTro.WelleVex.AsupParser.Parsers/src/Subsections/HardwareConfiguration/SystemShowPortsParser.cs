/*
 * Reads the system ports listing into a SystemShowPorts that holds either a notice line or a
 * table, never both.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
    using System.Data;
    using System.Text.RegularExpressions;

    public class SystemShowPortsParser : ParserBase<SystemShowPorts>
    {
        public SystemShowPortsParser(string id, string ingest) : base(id, ingest) { }

        public override SystemShowPorts Parse()
        {
            string message = null;
            DataTable table = null;

            // Null or empty text skips both steps, so Message and Table stay null.
            if (!string.IsNullOrEmpty(ingest))
            {
                // A line holding four asterisks counts as a notice from those stars to its end.
                // Without one, Message is an empty string and the full text becomes the table.
                message = Regex.Match(ingest, @"\*{4}.*").Value;
                if (string.IsNullOrEmpty(message))
                {
                    table = IndentedTableBuilder.Build(ingest);
                }
            }

            return new SystemShowPorts()
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = table
            };
        }
    }
}
