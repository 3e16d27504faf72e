/*
 * Row yields one interface block per blank-line-separated paragraph. Port takes the block's first
 * token and the others read counters, so "RX packets:120 errors:0" gives "120" and "0".
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.HardwareConfiguration
{
    public static class NetShowConfigPattern
    {
        public const string Row                     = @"(?s)(.+?)\n{2}";
        public const string Port                    = @"\A(.+?)\s";
        public const string MTU                     = @"MTU:(\d+)";
        public const string RecievedPacketsAndErrors= @"RX packets:(\d+)\s+errors:(\d+)" ;
        public const string TransmittedPacketsAndErrors = @"TX packets:(\d+)\s+errors:(\d+)";
        public const string RecievedBytes           = @"RX bytes:(\d+)";
        public const string TransmittedBytes        = @"TX bytes:(\d+)";
    }
}
