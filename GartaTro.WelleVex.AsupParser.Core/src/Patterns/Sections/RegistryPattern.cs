/*
 * Splits the registry section into its title and all text after the 14-dash underline.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class RegistryPattern
    {
        public const string RegistryCheck = @"(?s)(Registry.+?)\n-{14}\n(.+)";
    }
}
