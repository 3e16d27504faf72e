/*
 * Reads the network settings listing into a NetShowSettings that holds either a notice line or a
 * table, never both.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
    using System.Data;
    using System.Text.RegularExpressions;

    public class NetShowSettingsParser : ParserBase<NetShowSettings>
    {
        public NetShowSettingsParser(string id, string ingest) : base(id, ingest) { }

        public override NetShowSettings Parse()
        {
            string message = null;
            DataTable table = null;

            // A null or empty section leaves both Message and Table null.
            if (!string.IsNullOrEmpty(ingest))
            {
                // A run of four asterisks and the rest of its line is taken as a notice. When
                // there is none, Message is an empty string and IndentedTableBuilder reads the
                // whole text.
                message = Regex.Match(ingest, @"\*{4}.*").Value;
                if (string.IsNullOrEmpty(message))
                {
                    table = IndentedTableBuilder.Build(ingest);
                }
            }

            return new NetShowSettings()
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = table
            };
        }
    }
}
