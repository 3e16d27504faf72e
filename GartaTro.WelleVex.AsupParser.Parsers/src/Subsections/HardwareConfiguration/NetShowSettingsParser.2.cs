/*
 * Gives the network settings output as either a four-asterisk notice in Message or an indented
 * table. The table is parsed only when there is no notice and the text is not empty.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
	public class NetShowSettingsParser : ParserBase<NetShowSettings>
	{
		public NetShowSettingsParser(string id, string ingest) : base(id, ingest) { }

		public override NetShowSettings Parse()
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

			return new NetShowSettings
			{
				Id = id,
				Body = ingest,
				Message = message,
				Table = table
			};
		}
	}
}
