using System;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.GPU
{
    /// <summary>
    /// One sample of one GPU; utilisation pairs are text of the form "current / max".
    /// </summary>
    public class GPUPerformance
    {
        public string? Id { get; set; }
        public string? MemoryUtilization { get; set; }
        public string? PowerUtilization { get; set; }
        public string? ClockGraphicsUtilization { get; set; }
        public string? ClockMemoryUtilization { get; set; }
        public string? Temperature { get; set; }
        public string? MemoryTemperature { get; set; }
    }

    /// <summary>
    /// The samples of all GPUs taken at one time.
    /// </summary>
    public class GPUPerformanceHistory
    {
        public IEnumerable<GPUPerformance>? PerformanceHistory { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Options of the GPU performance query: sample every Frequency for Duration (a zero Duration
    /// takes one sample); MaxUnsuccessfulAttempts consecutive failures are tolerated.
    /// </summary>
    public class SshPerformanceOptions
    {
        public TimeSpan Duration { get; set; }
        public TimeSpan Frequency { get; set; }
        public int MaxUnsuccessfulAttempts { get; set; } = 3;
    }
}
