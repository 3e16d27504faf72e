/*
 * Passes the fixed text "Hardware Configuration" to the hardware configuration parser as its first
 * argument, together with the ingest.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class VirtualHardwareConfigurationParser : HardwareConfigurationParser
    {
        public VirtualHardwareConfigurationParser(string id, string ingest) : base("Hardware Configuration", ingest)
        {

        }
    }
}
