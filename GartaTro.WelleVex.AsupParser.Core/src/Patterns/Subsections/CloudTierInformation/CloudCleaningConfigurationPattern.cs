/*
 * Pulls values out of sentences: "run after X." gives "X", and "throttle is set to 50 percent"
 * gives "50".
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.CloudTierInformation
{
    public static class CloudCleaningConfigurationPattern
    {
        public const string Frequency   = @"(?<=run after )(.*?)(?=\.)";
        public const string Throttle    = @"throttle is set to (.*?) percent";
    }
}
