/*
 * Builds a fixed-column table of per-port MTU, packet, error and byte counters from network
 * interface output. The output is split into blank-line-separated blocks, and each block becomes
 * one row.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
	public class NetShowConfigParser : ParserBase<NetShowConfig>
	{
		public NetShowConfigParser(string id, string ingest) : base(id, ingest) { }

		public override NetShowConfig Parse()
		{
			var table = BuildTable();

			return new NetShowConfig
			{
				Id = id,
				Body = ingest,
				Table = table
			};
		}

		private DataTable BuildTable()
		{
			// Each segment is a block ending in a blank line. A final block without a trailing
			// blank line is not matched and gives no row.
			var segments = Regex.Matches(ingest, @"(?s)(.+?)\n{2}");
			if (segments.Count == 0)
			{
				return null;
			}

			var table = new DataTable();

			// Rows.Add below fills cells by position, so the argument order must match this column
			// order.
			DataColumn[] columns = new DataColumn[]
				{
					new DataColumn("Port"),
					new DataColumn("Mtu"),
					new DataColumn("Transmitted Packets"),
					new DataColumn("Transmitted Errors"),
					new DataColumn("Transmitted Bytes"),
					new DataColumn("Recieved Packets"),
					new DataColumn("Recieved Errors"),
					new DataColumn("Recieved Bytes")
				};

			table.Columns.AddRange(columns);

			foreach (Match segment in segments)
			{
				// The port name is the block's first token, up to the first whitespace.
				var port = Regex.Match(segment.Value, @"\A(.+?)\s");
				var mtu = Regex.Match(segment.Value, @"MTU:(\d+)");
				// Group 1 is the packet count and group 2 the error count. When a line is absent,
				// the failed match yields empty strings, so the row still gets all eight cells.
				var txPackets = Regex.Match(segment.Value, @"TX packets:(\d+)\s+errors:(\d+)");
				var rxPackets = Regex.Match(segment.Value, @"RX packets:(\d+)\s+errors:(\d+)");
				var txBytes = Regex.Match(segment.Value, @"TX bytes:(\d+)");
				var rxBytes = Regex.Match(segment.Value, @"RX bytes:(\d+)");

				table.Rows.Add(
					port.Value.Strip(),
					mtu.Groups[1].Value.Strip(),
					txPackets.Groups[1].Value,
					txPackets.Groups[2].Value,
					txBytes.Groups[1].Value,
					rxPackets.Groups[1].Value,
					rxPackets.Groups[2].Value,
					rxBytes.Groups[1].Value);
			}

			return table;
		}
	}
}
