/*
 * Plain data holders that pair a network interface's id, name and speed with the received and sent
 * rates measured for it.
 */
namespace DotNetPLog
{
    public class NetInterfacePerformance
    {
        public NetworkInterface NetworkInterface { get; set; }
        public double ReceivedKBPS { get; set; }
        public double SentKBPS { get; set; }
    }

    public class NetworkInterface
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public ulong Speed { get; set; }
    }
}
