namespace GartaTro.AssetType.Wmi.DataModel
{
    /// <summary>
    /// One Win32_ComputerSystem record (the members its readers use).
    /// </summary>
    public class WmiComputerSystem
    {
        public string Name { get; set; }
        public string DNSHostName { get; set; }
        public string Domain { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public int NumberOfProcessors { get; set; }
        public ulong TotalPhysicalMemory { get; set; }
        public bool HypervisorPresent { get; set; }
    }

    /// <summary>
    /// One Win32_ComputerSystemProduct record.
    /// </summary>
    public class WmiComputerSystemProduct
    {
        public string Name { get; set; }
        public string UUID { get; set; }
    }

    /// <summary>
    /// The primary Win32_OperatingSystem record.
    /// </summary>
    public class WmiOperatingsystem
    {
        public string Caption { get; set; }
        public string Version { get; set; }
        public ulong FreePhysicalMemory { get; set; }
    }

    /// <summary>
    /// One Win32_Processor record.
    /// </summary>
    public class WmiProcessor
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; }
        public int NumberOfCores { get; set; }
        public int NumberOfLogicalProcessors { get; set; }
        public int ThreadCount { get; set; }
        public int MaxClockSpeed { get; set; }
        public int CurrentClockSpeed { get; set; }
        public int LoadPercentage { get; set; }
    }

    /// <summary>
    /// One installed application read from the uninstall registry keys.
    /// </summary>
    public class WmiInstalledApp
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// One Win32_VideoController record.
    /// </summary>
    public class WmiVideoController
    {
        public string Name { get; set; }
        public long AdapterRAM { get; set; }
    }
}
