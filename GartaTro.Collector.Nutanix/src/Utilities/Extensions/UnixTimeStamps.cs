/*
 * Converts a DateTime to Unix microseconds at millisecond precision, so every result is a multiple
 * of 1000; unspecified-kind values are read as local time.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System;

/// <summary>
/// Interesting extension methods
/// https://www.nuget.org/packages/Extensions.MicroSeconds
/// </summary>
public static class UnixTimeStamps
{
    public static long ToUnixTimeMicroSeconds(this DateTime date)
    {
        return new DateTimeOffset(date).ToUnixTimeMilliseconds() * 1000L;
    }
}
