/*
 * Bit flags an adaptor declares. DynamicAssetType maps the four lowest bits to accessibility and
 * ignores the two higher ones.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    [Flags]
    public enum AdaptorFlag
    {
        Default = 0,
        // Other names adaptors use for "no flags".
        None = Default,
        NoFlag = Default,
        Standard = Default,
        Hidden = 1,
        Disabled = 2,
        Internal = 4,
        DoNotRegister = 8,
        UsesUsernameAndPassword = 16,
        ProxyAdaptor = 32
    }
}
