/*
 * Lists the network counters gathered per adapter: bytes received and sent, receive and transmit
 * rates, and overall usage, each with the average rollup.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class NetworkAdaptorPerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new[] 
        {
            "net.bytesRx.average",
            "net.bytesTx.average",
            "net.received.average",
            "net.transmitted.average",
            "net.usage.average",
        };
    }
}
