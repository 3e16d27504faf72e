/*
 * Pattern splits a line at its first colon-space into key and value.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns
{
    public static class HeaderPattern
    {
        public const string KeyPattern = @"(.*?)";
        public const string Pattern = @"(.*?): (.*)";
    }
}
