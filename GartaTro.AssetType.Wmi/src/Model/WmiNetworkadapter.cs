namespace GartaTro.AssetType.Wmi.DataModel
{
    /// <summary>
    /// One Win32_NetworkAdapter record.
    /// </summary>
    public class WmiNetworkadapter
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MACAddress { get; set; }
        public ulong Speed { get; set; }
        public bool PhysicalAdapter { get; set; }
    }

    /// <summary>
    /// One Win32_NetworkAdapterConfiguration record, matched to its adapter by Index.
    /// </summary>
    public class WmiNetworkAdapterConfiguration
    {
        public int Index { get; set; }
        public string Description { get; set; }
        public string[] IPAddress { get; set; }
    }
}
