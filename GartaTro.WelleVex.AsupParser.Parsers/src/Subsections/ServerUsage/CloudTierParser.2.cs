/*
 * Builds the cloud-tier table the same way: column names from the first line, rows from between
 * the dashed separator lines. Only the cell pattern differs.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
	public class CloudTierParser : ParserBase<CloudTier>
	{
		public CloudTierParser(string id, string ingest) : base(id, ingest) { }

		public override CloudTier Parse()
		{
			DataTable table = null;

			// Each column name is a run of word characters, optionally joined to a second run by
			// one space.
			var columnNameMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
			if (columnNameMatches.Count != 0)
			{
				// Greedy, so every line between the first and last dash lines becomes a row.
				var rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
				table = BuildCloudTierTable(columnNameMatches, rowMatches);
			}

			return new CloudTier
			{
				Id = id,
				Body = ingest,
				Table = table
			};
		}

		private DataTable BuildCloudTierTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
		{
			if (rowMatches.Count == 0)
			{
				return null;
			}

			var table = new DataTable();
			foreach (Match columnNameMatch in columnNameMatches)
			{
				table.Columns.Add(columnNameMatch.ToString());
			}

			foreach (Match rowMatch in rowMatches)
			{
				// A cell may hold two tokens joined by one space, but it must end in a character
				// that is not an asterisk. Example: "12.5*" gives "12.5", and the asterisk forms
				// no cell.
				var values = Regex.Matches(rowMatch.ToString(), @"((?:\S+\s?)?[^\s\*]+)")
					.Cast<Match>().Select(x => x.Value.Strip()).ToArray();

				table.Rows.Add(values);
			}

			return table;
		}
	}
}
