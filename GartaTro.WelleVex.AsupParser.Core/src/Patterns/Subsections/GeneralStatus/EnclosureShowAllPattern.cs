/*
 * Cuts blocks out of the full enclosure listing. Lookaheads stop the chassis block at Device VPD
 * and the disks block at CPUs: without consuming them.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class EnclosureShowAllPattern
    {
        public const string ChassisSubcomponents    = @"(?s)(?:Chassis\sSub-components:\n)(.+?)(?=Device\sVPD)";
        public const string MemoryDimmsMemorySize   = @"(?:Memory\sSize:\s(.+))";
        public const string HeadUnitModel           = @"Head Unit:\s*Model\s+([^\r\n]+)";
        public const string HeadUnitDisks           = @"(?s)(?:Head\sUnit\sDisks:\n)(.+?)(?=CPUs:)";
    }
}
