/*
 * Same bit layout as the accessibility enum but without Internal. Enabled, being zero, means no
 * flag is set.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    [Flags]
    public enum ManifestConsumerTypeCategoryFlags
    {
        Enabled = 0, // visible, and enabled for selection
        Disabled = 0x0001, // visible, but will be disabled for selection
        Hidden = 0x0002  // hidden from the UI

    }
}
