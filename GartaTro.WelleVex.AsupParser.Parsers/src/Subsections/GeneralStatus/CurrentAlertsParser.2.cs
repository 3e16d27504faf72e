/*
 * Gives either a status message or a table for the current alerts section. The table is built only
 * when no message is found.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
	public class CurrentAlertsParser : ParserBase<CurrentAlerts>
	{
		public CurrentAlertsParser(string id, string ingest) : base(id, ingest) { }

		public override CurrentAlerts Parse()
		{
			var message = ParseMessage();

			DataTable table = null;
			if (string.IsNullOrEmpty(message))
			{
				message = null;
				// An empty message is set to null so callers see null, not "". An empty ingest
				// also leaves Table null.
				table = string.IsNullOrEmpty(ingest) ? null : IndentedTableBuilder.Build(ingest);
			}

			return new CurrentAlerts
			{
				Id = id,
				Body = ingest,
				Message = message,
				Table = table
			};
		}

		private string ParseMessage()
		{
			// Matches "No active alerts" plus one more character, or a line from four asterisks to
			// its end.
			return Regex.Match(ingest, @"No\sactive\salerts.|\*{4}.*").Value;
		}
	}
}
