/*
 * Supplies the current time as a UTC DateTime behind IDateTimeProvider, which the stats query
 * helpers take to work out their time window.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System;

/// <summary>
/// Wrapper class for DateTime currently only providing the current UTC date    
/// </summary>
public class DateTimeProvider : IDateTimeProvider
{
    /// <summary>
    /// Get the current UTC date and time
    /// </summary>
    /// <returns>UTC date and time</returns>
    public DateTime GetDateTimeUtc()
    {
        return DateTime.UtcNow;
    }
}
