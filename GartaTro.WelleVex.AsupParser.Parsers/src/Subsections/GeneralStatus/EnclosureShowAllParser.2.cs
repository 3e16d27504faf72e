/*
 * Pulls two parts from the enclosure "show all" output: the chassis sub-components block, parsed
 * into an indented table, and the memory size text. Both are taken by regex from the same ingest,
 * and each is read independently.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System.Text.RegularExpressions;
using System;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
	public class EnclosureShowAllParser : ParserBase<EnclosureShowAll>
	{
		public EnclosureShowAllParser(string id, string ingest) : base(id, ingest) { }

		public override EnclosureShowAll Parse()
		{
			DataTable chassisSubcomponents = ParserChassisSubcomponents();

			string memoryDimmsSize = ParserDimmsSize();

			return new EnclosureShowAll
			{
				Id = id,
				Body = ingest,
				ChassisSubcomponents = chassisSubcomponents,
				MemoryDimmsSize = memoryDimmsSize
			};
		}

		private DataTable ParserChassisSubcomponents()
		{
			// Lazy match: the text after the first "Chassis Sub-components:" line up to the next
			// "Device VPD". The lookahead leaves that marker out of the block.
			string enclosuresSubComponents = Regex.Match(ingest, @"(?s)(?:Chassis\sSub-components:\n)(.+?)(?=Device\sVPD)").Groups[1].Value;
			if (!string.IsNullOrEmpty(enclosuresSubComponents))
			{
				return IndentedTableBuilder.Build(enclosuresSubComponents);
			}
			return null;
		}

		private string ParserDimmsSize()
		{
			// Returns the rest of the "Memory Size:" line. It gives an empty string, not null,
			// when the line is absent.
			return Regex.Match(ingest, @"(?:Memory\sSize:\s(.+))").Groups[1].Value;
		}
	}
}
