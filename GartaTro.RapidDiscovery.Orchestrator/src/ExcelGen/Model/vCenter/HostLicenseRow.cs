/*
 * Declares one spreadsheet sheet in which each instance supplies a single row of three string
 * columns: the host name, a software title and an operating system.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter
{
    [Sheet("EvteTo ESX Licenses", false, true)]
    public sealed class HostLicenseRow
    {
            [Column("ESX Host", DataType.String)]
            public string Name { get; set; }
            [Column("Software Title", DataType.String)]
            public string SoftwareTitle { get; set; }
            [Column("OS", DataType.String)]
            public string OperatingSystem { get; set; }
        }
}
