using System;

namespace GartaTro.Collector.Next.Interfaces
{
    /// <summary>
    /// Options an adaptor declares, combinable as bits.
    /// </summary>
    [Flags]
    public enum AdaptorFlag
    {
        Default = 0,
        Hidden = 1,
        Disabled = 2,
        Internal = 4,
        DoNotRegister = 8
    }
}
