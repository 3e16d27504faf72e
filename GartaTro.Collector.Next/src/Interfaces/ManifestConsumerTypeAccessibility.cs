/*
 * Enabled is zero, meaning no flag is set, so test for it with equality, because HasFlag(Enabled)
 * is true for every value. The other values combine bitwise; for example, Disabled | Hidden is 3.
 */
using GartaTro.Collector.Common.Interfaces;
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    /// <summary>
    /// Indicates the disposition of the IManifestConsumerType visibility in the current application context.
    /// </summary>
    [Flags]
    public enum ManifestConsumerTypeAccessibility
    {
        Enabled = 0, // visible, and enabled for selection
        Disabled = 1, // visible, but will be disabled for selection
        Hidden = 2,   // hidden from the UI.  it is only selectable programmatically.
        Internal = 4  // hidden from the UI and disabled.
    }
}
