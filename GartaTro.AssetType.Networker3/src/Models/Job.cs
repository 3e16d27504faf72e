/*
 * Holds only a job's optional start time, read from date-only responses.
 */
using System;

namespace GartaTro.AssetType.Networker3.Models
{
    internal class Job
    {
        public DateTime? StartTime { get; set; }
    }
}
