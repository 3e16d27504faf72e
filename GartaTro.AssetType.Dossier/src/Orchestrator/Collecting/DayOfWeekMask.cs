/*
 * Bit flags for days of the week that combine with OR. For example, Mon | Fri = 0x11, and None is
 * zero.
 */
using System;
using System.Collections.Concurrent;


namespace GartaTro.Assettype.Dossier.Orchestrator.Collecting
{
    [Flags]
    public enum DayOfWeekMask
    {
        None,
        Mon = 0x1,
        Tue = 0x2,
        Wed = 0x4,
        Thur = 0x8,
        Fri = 0x10,
        Sat = 0x20,
        Sun = 0x40
    }

}
