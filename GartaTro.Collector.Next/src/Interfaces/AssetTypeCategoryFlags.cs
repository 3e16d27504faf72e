/*
 * Category visibility bits; Enabled is zero, meaning neither Disabled nor Hidden is set.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    [Flags]
    public enum AssetTypeCategoryFlags
    {
        Enabled = 0,
        Disabled = 1,
        Hidden = 2
    }
}
