/*
 * Builds the active-tier table. Column names come from the first line of the ingest, and rows from
 * the lines between the first and last dashed separator lines. Without column names or rows, Table
 * stays null.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.ServerUsage
{
	public class ActiveTierParser : ParserBase<ActiveTier>
	{
		public ActiveTierParser(string id, string ingest) : base(id, ingest) { }

		public override ActiveTier Parse()
		{
			DataTable table = null;

			// Each column name is a run of word characters, optionally joined to a second run by
			// one space.
			var columnNameMatches = Regex.Matches(Regex.Match(ingest, @"\A.*").Value, @"[\w*(\#]+\s?[\w%*)\#-.]+");
			if (columnNameMatches.Count != 0)
			{
				// The greedy (?s) body runs from the end of the first dash-only line to the last
				// dash line. Every non-empty line in between becomes a row.
				var rowMatches = Regex.Matches(Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value, @"(?m)^(.+)$");
				table = BuildActiveTierTable(columnNameMatches, rowMatches);
			}

			return new ActiveTier
			{
				Id = id,
				Body = ingest,
				Table = table
			};
		}

		private DataTable BuildActiveTierTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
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
				// A cell is one token, optionally followed by one space and another token. Two or
				// more spaces start a new cell. Example: "ab cd  ef" gives "ab cd" and "ef".
				var values = Regex.Matches(rowMatch.ToString(), @"([^\s]+\s?[^\s]*)")
					.Cast<Match>().Select(x => x.Value.Strip()).ToArray();

				table.Rows.Add(values);
			}

			return table;
		}
	}
}
