/*
 * Performance gathering option: a non-negative duration in seconds, stored unsigned.
 */
using System;

namespace GartaTro.AssetType.Azure.Config
{
    public class AzurePerformanceOptions
    {
        public UInt32 DurationInSeconds { get; set; }
    }
}
