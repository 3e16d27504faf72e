/*
 * Reads the disk hardware listing into a DiskShowHardware that holds either a notice line or a
 * table, never both.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
    using System.Data;
    using System.Text.RegularExpressions;

    public class DiskShowHardwareParser : ParserBase<DiskShowHardware>
    {
        public DiskShowHardwareParser(string id, string ingest) : base(id, ingest) { }

        public override DiskShowHardware Parse()
        {
            string message = null;
            DataTable table = null;

            // Null or empty text leaves both Message and Table null.
            if (!string.IsNullOrEmpty(ingest))
            {
                // Four asterisks mark a notice, and the match runs to the end of that line. With
                // no notice, Message becomes an empty string and the whole text is built into a
                // table.
                message = Regex.Match(ingest, @"\*{4}.*").Value;
                if (string.IsNullOrEmpty(message))
                {
                    table = IndentedTableBuilder.Build(ingest);
                }
            }

            return new DiskShowHardware()
            {
                Id = id,
                Body = ingest,
                Message = message,
                Table = table
            };
        }
    }
}
