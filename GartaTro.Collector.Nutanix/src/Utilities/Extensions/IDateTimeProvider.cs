/*
 * Gives the current UTC time behind an interface, so a fixed clock can stand in.
 */
using System;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions
{
    public interface IDateTimeProvider
    {
        DateTime GetDateTimeUtc();
    }
}
