/*
 * One discovered server. Disks starts as an empty list, so it is non-null unless a caller assigns
 * null.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.GenAI.BusinessObjects
{
    public class Server
    {
        public string               HostName { get; set; }
        public string               OperatingSystem { get; set; }
        public int                  GpuCount { get; set; }
        public List<Disk>           Disks { get; set; } = new List<Disk>();
    }
}
