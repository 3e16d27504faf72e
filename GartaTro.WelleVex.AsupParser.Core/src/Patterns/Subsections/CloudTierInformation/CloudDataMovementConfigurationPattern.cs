/*
 * The whitespace matchers around the lazy schedule group trim it, so "run on day(s) Mon ." gives
 * "Mon".
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.CloudTierInformation
{
    public static class CloudDataMovementConfigurationPattern
    {
        public const string Schedule = @"run on day\(s\)\s*(.*?)\s*\.";
        public const string Throttle = @"throttle is set to (.*?) percent";
    }
}
