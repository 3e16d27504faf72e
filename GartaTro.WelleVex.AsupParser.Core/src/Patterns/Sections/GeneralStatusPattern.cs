/*
 * Cuts general-status sections out of a report: group 1 is the title and group 2 the body, which
 * usually ends at the first blank line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class GeneralStatusPattern
    {
        public const string SystemAvailabilityMetric = @"(?s)(System\sAvailability\sMetric)(?:.+?\n)(.+?)\n{2}";
        public const string EnclosureShowSummary = @"(?s)(Enclosure\sShow\sSummary)(?:.+?\n)(.+?)\n{2}";
        public const string EnclosureShowAll = @"(?s)(Enclosure\sShow\sAll)(?:.+?\n)(.+?)\n{2}";
        public const string EnclosureShowTopology = @"(?s)(Enclosure Show Topology)\n-{23}\n(.+?)\n{2}";
        /// <summary>
        /// The body ends only at three or more newlines, so one blank line inside it is kept.
        /// </summary>
        public const string ReplicationStatus = @"(?s)(Replication\sStatus)(?:.+?\n)(.+?)\n{3,}";
        public const string CurrentAlerts = @"(?s)(Current\sAlerts)(?:.+?\n)(.+?)\n{2}";
        public const string NvramStatus = @"(?s)(NVRAM\sStatus)\n-{12}\n(.*)";
        public const string CifsShares = @"(?s)(CIFS\sShares)(?:.+?\n)(.+?)(?:\n{2}(?=System\sAvailability\sMetric|Enclosure\sShow|Replication\sStatus|NVRAM\sStatus|Net\sShow\sHardware|Current\sAlerts)|\z)";
        public const string NetShowHardware = @"(?s)(Net\sShow\sHardware)(?:.+?\n)(.+?)\n{2}";
    }
}
