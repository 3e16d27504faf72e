/*
 * Reads the enclosure topology output. An error line starting "**** Error" becomes Message.
 * Otherwise the first dashed table becomes Table.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
	public class EnclosureShowTopologyParser : ParserBase<EnclosureShowTopology>
	{
		public EnclosureShowTopologyParser(string id, string ingest) : base(id, ingest) { }

		public override EnclosureShowTopology Parse()
		{
			DataTable table = null;

			var message = Regex.Match(ingest, @"\*{4} Error.+").Value.Strip();
			if (string.IsNullOrEmpty(message))
			{
				// The group repeats twice. Each repeat skips lazily to a line starting with dashes
				// and then runs to that line's end. The match covers the header, the first dash
				// line and the rows up to the second dash line.
				var subsystemTable = Regex.Match(ingest, @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}").Value;
				if (!string.IsNullOrEmpty(subsystemTable))
				{
					table = IndentedTableBuilder.Build(subsystemTable);
				}
			}

			return new EnclosureShowTopology
			{
				Id = id,
				Body = ingest,
				Message = message,
				Table = table
			};
		}
	}
}
