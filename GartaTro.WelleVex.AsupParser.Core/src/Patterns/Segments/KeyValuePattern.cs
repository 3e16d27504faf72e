/*
 * When joined around a separator, the lazy Key stops at its first occurrence, so "a: b: c" gives
 * "a" and "b: c".
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Segments
{
    public static class KeyValuePattern
    {
        public const string Key     = @"(.+?)";
        public const string Value   = @"(.*)";
    }
}
