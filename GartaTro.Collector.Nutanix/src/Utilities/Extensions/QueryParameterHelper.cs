/*
 * Builds query-string dictionaries for API calls. It offers a merge in which specific values
 * replace base values, and a fixed seven-day stats window that ends at the provider's current UTC
 * time. Each stats call builds a new dictionary, so the WithSelect variants can add $select
 * without touching anything shared.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System;
using System.Collections.Generic;
using Utilities;

/// <summary>
/// Provides helper methods for managing HTTP query parameters.
/// </summary>
public static class QueryParameterHelper
{
    /// <summary>
    /// Merges base query parameters with specific query parameters; specific parameters
    /// override base parameters with the same key.
    /// </summary>
    /// <param name="baseParams">Base query parameters (e.g., $limit=100)</param>
    /// <param name="specificParams">Specific query parameters (e.g., $firstId=abc123)</param>
    /// <returns>Merged query parameters with conflicts resolved</returns>
    public static Dictionary<string, string> MergeQueryParameters(
        Dictionary<string, string>? baseParams = null, 
        Dictionary<string, string>? specificParams = null)
    {
        // When one side is empty, the other side is returned as the same instance, not a copy, so
        // a caller that edits the result also edits that input.
        if(baseParams == null || baseParams.Count == 0)
        {
            return specificParams ?? new Dictionary<string, string>();
        }

        if(specificParams == null || specificParams.Count == 0)
        {
            return baseParams;
        }
        
        // A new dictionary is built only when both sides have entries. It uses the default
        // case-sensitive comparer, so $Limit and $limit stay separate keys.
        var merged = new Dictionary<string, string>(baseParams);
        
        // Add all specific parameters, which will override any conflicts
        foreach (var param in specificParams)
        {
            // Base {$limit: 100, $page: 1} merged with {$page: 3} gives {$limit: 100, $page: 3}.
            merged[param.Key] = param.Value;
        }
        
        return merged;
    }
    
    /// <summary>
    /// Creates standard stats query parameters using the provided DateTimeProvider
    /// </summary>
    /// <param name="dateTimeProvider">DateTime provider instance</param>
    /// <returns>Standard stats query parameters dictionary</returns>
    public static Dictionary<string, string> GetStatsQueryParams(IDateTimeProvider dateTimeProvider)
    {
        // The provider's value must have UTC or unspecified Kind; a local-kind DateTime whose
        // offset is not zero makes this constructor throw ArgumentException.
        var endTime = new DateTimeOffset(dateTimeProvider.GetDateTimeUtc(), TimeSpan.Zero);
        var startTime = endTime.AddDays(-7);
        // The round-trip format writes both times in ISO 8601 with a +00:00 offset. The window
        // spans 604800 seconds, which is 2016 intervals of 300 seconds.
        return new Dictionary<string, string>
        {
            { "$startTime", startTime.ToString("o") },
            { "$endTime", endTime.ToString("o") },
            { "$samplingInterval", "300" },
            { "$statType", "AVG" }
        };
    }
    
    /// <summary>
    /// Creates standard stats query parameters using the provided DateTimeProvider
    /// </summary>
    /// <param name="dateTimeProvider">DateTime provider instance</param>
    /// <param name="samplingInterval">Sampling interval in seconds</param>
    /// <returns>Standard stats query parameters dictionary</returns>
    public static Dictionary<string, string> GetStatsQueryParams(IDateTimeProvider dateTimeProvider, string samplingInterval)
    {
        // Same window as the overload above; samplingInterval is passed through as text,
        // unchanged.
        var endTime = new DateTimeOffset(dateTimeProvider.GetDateTimeUtc(), TimeSpan.Zero);
        var startTime = endTime.AddDays(-7);
        
        return new Dictionary<string, string>
        {
            { "$startTime", startTime.ToString("o") },
            { "$endTime", endTime.ToString("o") },
            { "$samplingInterval", samplingInterval },
            { "$statType", "AVG" }
        };
    }
    
    /// <summary>
    /// Creates standard stats query parameters with select using the provided DateTimeProvider
    /// </summary>
    /// <param name="dateTimeProvider">DateTime provider instance</param>
    /// <returns>Standard stats query parameters dictionary with select parameter</returns>
    public static Dictionary<string, string> GetStatsQueryParamsWithSelect(IDateTimeProvider dateTimeProvider)
    {
        var queryParams = GetStatsQueryParams(dateTimeProvider);
        queryParams["$select"] = "*";
        return queryParams;
    }
    
    /// <summary>
    /// Creates standard stats query parameters with select using the provided DateTimeProvider
    /// </summary>
    /// <param name="dateTimeProvider">DateTime provider instance</param>
    /// <param name="samplingInterval">Sampling interval in seconds</param>
    /// <returns>Standard stats query parameters dictionary with select parameter</returns>
    public static Dictionary<string, string> GetStatsQueryParamsWithSelect(IDateTimeProvider dateTimeProvider, string samplingInterval)
    {
        var queryParams = GetStatsQueryParams(dateTimeProvider, samplingInterval);
        queryParams["$select"] = "*";
        return queryParams;
    }
}
