/*
 * Reads the licenses section: a "No licenses" message, the licensing scheme, and capacity and
 * feature license tables. Each part is found by its own regex, so any of them can be empty or null
 * on its own. ParseTable passes a section body to GetColumnNameMatches, GetRowMatches and
 * BuildTable in that order.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.SoftwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.SoftwareConfiguration
{
	public class LicensesParser : ParserBase<Licenses>
	{
		public LicensesParser(string id, string ingest) : base(id, ingest) { }

		public override Licenses Parse()
		{
			// Empty string, not null, when there is no "No licenses" line.
			var message = Regex.Match(ingest, @"(No licenses .+)").Groups[1].Value;

			var licensingScheme = ParseLicensingScheme();

			// Group 2 is the body after the heading. It is greedy up to the last newline that is
			// followed by a whitespace character.
			var capacityLicenses = ParseTable(Regex.Match(ingest, @"(?s)(Capacity licenses):\n(.*)\n\s"));

			// Group 2 is greedy up to the last newline of the ingest.
			var featureLicenses = ParseTable(Regex.Match(ingest, @"(?s)(Feature licenses):\n(.*)\n"));

			return new Licenses
			{
				Id = id,
				Body = ingest,
				Message = message,
				CapacityLicenses = capacityLicenses,
				FeatureLicenses = featureLicenses,
				LicensingScheme = licensingScheme
			};
		}

		private string ParseLicensingScheme()
		{
			// Accepts either "Licensing scheme: X" or "Scheme is X" on one line.
			var licenseMatch = Regex.Match(ingest, @"(Licensing scheme: .+|Scheme is .+)").Groups[1].Value;
			if (licenseMatch.IndexOf(":") > -1)
			{
				// Drops everything up to the first colon. For example, "Licensing scheme: ELMS"
				// becomes " ELMS" before Strip.
				licenseMatch = licenseMatch.Substring(licenseMatch.IndexOf(":") + 1);
			}

			return licenseMatch.Strip();
		}

		private DataTable ParseTable(Match match)
		{
			// A failed match gives an empty body, so no column names are found and the result is
			// null.
			var body = match.Groups[2].Value;

			var columnNameMatches = GetColumnNameMatches(body);
			if (columnNameMatches.Count != 0)
			{
				var rowMatches = GetRowMatches(body);
				var table = BuildTable(columnNameMatches, rowMatches);
				return table;
			}

			return null;
		}

		/// <summary>
		/// The parameter named ingest is the section body passed in, not the field. Column names
		/// come from its first line.
		/// </summary>
		private MatchCollection GetColumnNameMatches(string ingest)
		{
			var header = Regex.Match(ingest, @"\A.*").Value;
			return Regex.Matches(header, @"[\w*(\#]+\s?[\w%*)\#-.]+");
		}

		private MatchCollection GetRowMatches(string ingest)
		{
			// Rows are the lines between the first dash-only line and the last dash line of the
			// body.
			var columnSet = Regex.Match(ingest, @"(?ms)-{2,}$\n(.*)\n-{2,}").Groups[1].Value;
			return Regex.Matches(columnSet, @"(?m)^(.+)$");
		}

		private DataTable BuildTable(MatchCollection columnNameMatches, MatchCollection rowMatches)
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
				// A cell is a run of tokens joined by single spaces. Two or more spaces end it.
				// Example: "ELMS  Active" gives "ELMS" and "Active".
				var values = Regex.Matches(rowMatch.ToString(), @"((?:[^\s]+\s?)+[^\s]*)")
					.Cast<Match>().Select(x => x.Value.Strip()).ToArray();

				table.Rows.Add(values);
			}

			return table;
		}
	}
}
