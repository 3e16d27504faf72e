/*
 * Defines one row of the "Windows Installed Apps" worksheet: a host, its operating system and one
 * installed application with its version, all as text columns.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    [Sheet("Windows Installed Apps", splitSheets: false)]
    public class SheetWindowsInstalledApps
    {
        [Column]
        public string HostName { get; set; }
        [Column("Operating System")]
        public string OperatingSystem { get; set; }
        [Column]
        public string Application { get; set; }
        [Column]
        public string Version { get; set; }
    }
}
