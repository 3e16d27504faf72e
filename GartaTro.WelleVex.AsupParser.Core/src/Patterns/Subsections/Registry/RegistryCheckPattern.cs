/*
 * Splits at the first equals sign, so "a=b=c" gives "a" and "b=c".
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.Registry
{
    public static class RegistryCheckPattern
    {
        public const string KeyValue = @"(.+?)=(.*)";
    }
}
