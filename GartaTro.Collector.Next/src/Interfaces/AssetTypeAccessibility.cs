/*
 * Accessibility bits for asset types; Enabled is zero, so it cannot be tested with a bitwise AND.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    [Flags]
    public enum AssetTypeAccessibility
    {
        Enabled = 0,
        Disabled = 1,
        Hidden = 2,
        Internal = 4
    }
}
