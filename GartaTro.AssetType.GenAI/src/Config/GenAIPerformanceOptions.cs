/*
 * Holds the options that the performance gather type receives: a duration in seconds.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.GenAI.Config
{
    public class GenAIPerformanceOptions
    {
        public uint DurationInSeconds { get; set; }
    }
}
