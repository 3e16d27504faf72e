namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// One process read from /proc: CPU time in clock ticks, memory and IO in bytes, and its share
    /// of the CPU time of all processes in percent.
    /// </summary>
    public class SshRunningProcess
    {
        public uint Id { get; set; }
        public string? Name { get; set; }
        public ulong CpuTime { get; set; }
        public int CpuPercentage { get; set; }
        public uint PageFaults { get; set; }
        public ulong ReadBytes { get; set; }
        public ulong WriteBytes { get; set; }
        public ulong Memory { get; set; }
    }
}
