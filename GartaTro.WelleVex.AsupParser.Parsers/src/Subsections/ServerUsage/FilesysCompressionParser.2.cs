/*
 * Parses the compression report into two tables, active tier and cloud tier. It parses a single
 * status message instead when the text after the "From:" line holds only that one line.
 * ParseMessage runs first, and both BuildTable calls happen only when it finds nothing.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
	public class FilesysCompressionParser : ParserBase<FilesysCompression>
	{
		public FilesysCompressionParser(string id, string ingest) : base(id, ingest) { }

		public override FilesysCompression Parse()
		{
			var message = ParseMessage();

			DataTable activeTier = null;
			DataTable cloudTier = null;
			if (string.IsNullOrEmpty(message))
			{
				// Skips the "From:" line and the blank lines after it, plus an optional "Active
				// Tier:" heading. It then takes the header, the first dash line and the rows up to
				// the next dash line.
				activeTier = BuildTable(@"(?ms)(?:From:.*?)\n\s*\n(?:Active Tier:\n)?((?:.*?(?:^-{2,}?).*?$){2})");

				// Takes the same header, dashes and rows shape after the "Cloud Tier:" heading.
				cloudTier = BuildTable(@"(?ms)(?:Cloud Tier:)\n((?:.*?(?:^-{2,}?).*?$){2})");
			}

			return new FilesysCompression
			{
				Id = id,
				Body = ingest,
				Message = message,
				ActiveTierTable = activeTier,
				CloudTierTable = cloudTier
			};
		}

		private string ParseMessage()
		{
			// '.' does not cross newlines and \Z anchors at the end. So this matches only when one
			// line, optionally after "Active Tier:", ends the text. Multi-line table output gives
			// an empty message.
			return Regex.Match(ingest, @"(?:From:.*?)\n\s*\n(?:Active Tier:\n)?(.*)\Z").Groups[1].Value.Strip();
		}

		private DataTable BuildTable(string pattern)
		{
			DataTable table = null;

			var groupMatch = Regex.Match(ingest, pattern);
			if (groupMatch.Groups.Count == 2)
			{
				table = IndentedTableBuilder.Build(groupMatch.Groups[1].Value);
			}

			return table;
		}
	}
}
