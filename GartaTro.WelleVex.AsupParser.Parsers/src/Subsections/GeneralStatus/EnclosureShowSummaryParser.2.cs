/*
 * Builds a table from the enclosure summary text that ends with the "N enclosures present" line.
 * It is null when that line is missing.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
	public class EnclosureShowSummaryParser : ParserBase<EnclosureShowSummary>
	{
		public EnclosureShowSummaryParser(string id, string ingest) : base(id, ingest) { }

		public override EnclosureShowSummary Parse()
		{
			// The greedy match runs to the last such phrase and keeps it in Value. So the count
			// line itself is passed to the table builder.
			string enclosuresSummary = Regex.Match(ingest, @"(?s)(.*)(?:\d\senclosures\spresent)").Value;

			return new EnclosureShowSummary
			{
				Id = id,
				Body = ingest,
				Table = string.IsNullOrEmpty(enclosuresSummary) ? null : IndentedTableBuilder.Build(enclosuresSummary)
			};
		}
	}
}
