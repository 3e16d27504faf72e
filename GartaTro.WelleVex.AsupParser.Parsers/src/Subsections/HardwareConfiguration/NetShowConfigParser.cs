/*
 * Turns the network interface listing into a NetShowConfig with one row per interface block. Each
 * block yields the port name, the MTU, and the transmit and receive counters, each found by its
 * label.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
    using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
    using System.Data;
    using System.Text.RegularExpressions;

    public class NetShowConfigParser : ParserBase<NetShowConfig>
    {
        public NetShowConfigParser(string id, string ingest) : base(id, ingest) { }

        public override NetShowConfig Parse()
        {
            DataTable table = BuildTable();

            return new NetShowConfig() { Id = id, Body = ingest, Table = table };
        }

        private DataTable BuildTable()
        {
            // A block is the text up to a blank line, so any text after the last blank line forms
            // no row. With no blank line at all, the table is null.
            MatchCollection matches = Regex.Matches(ingest, @"(?s)(.+?)\n{2}");
            if (matches.Count == 0)
                return null;

            DataTable table = new DataTable();
            // These columns must stay in the same order as the values in the row array added
            // below.
            DataColumn[] columns = { new DataColumn("Port"), new DataColumn("Mtu"), new DataColumn("Transmitted Packets"), new DataColumn("Transmitted Errors"),
                                     new DataColumn("Transmitted Bytes"), new DataColumn("Recieved Packets"), new DataColumn("Recieved Errors"), new DataColumn("Recieved Bytes") };

            table.Columns.AddRange(columns);

            foreach (Match match in matches)
            {
                // The port is the text before the block's first whitespace, so "eth0   Link ..."
                // gives "eth0".
                Match port = Regex.Match(match.Value, @"\A(.+?)\s");
                Match mtu = Regex.Match(match.Value, @"MTU:(\d+)");
                Match tx = Regex.Match(match.Value, @"TX packets:(\d+)\s+errors:(\d+)");
                Match rx = Regex.Match(match.Value, @"RX packets:(\d+)\s+errors:(\d+)");
                Match txBytes = Regex.Match(match.Value, @"TX bytes:(\d+)");
                Match rxBytes = Regex.Match(match.Value, @"RX bytes:(\d+)");

                // A label missing from a block leaves an empty string in its column rather than
                // dropping the row. All counters are stored as text, not numbers.
                table.Rows.Add(new object[] { port.Value.Strip(),
                                             mtu.Groups[1].Value.Strip(),
                                             tx.Groups[1].Value,
                                             tx.Groups[2].Value,
                                             txBytes.Groups[1].Value,
                                             rx.Groups[1].Value,
                                             rx.Groups[2].Value,
                                             rxBytes.Groups[1].Value
                                            });
            }

            return table;
        }
    }
}
