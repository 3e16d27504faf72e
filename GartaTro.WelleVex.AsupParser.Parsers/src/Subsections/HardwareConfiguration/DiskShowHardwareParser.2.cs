/*
 * Returns a message when the disk hardware output holds a four-asterisk notice. Otherwise it
 * parses the whole text as an indented table.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
	public class DiskShowHardwareParser : ParserBase<DiskShowHardware>
	{
		public DiskShowHardwareParser(string id, string ingest) : base(id, ingest) { }

		public override DiskShowHardware Parse()
		{
			string message = null;
			DataTable table = null;

			if (!string.IsNullOrEmpty(ingest))
			{
				// Only the asterisk line is kept, because '.' stops at the newline.
				message = Regex.Match(ingest, @"\*{4}.*").Value;
				if (string.IsNullOrEmpty(message))
				{
					table = IndentedTableBuilder.Build(ingest);
				}
			}

			return new DiskShowHardware
			{
				Id = id,
				Body = ingest,
				Message = message,
				Table = table
			};
		}
	}
}
