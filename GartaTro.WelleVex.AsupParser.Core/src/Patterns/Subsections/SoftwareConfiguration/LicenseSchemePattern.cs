/*
 * Matches either wording of the scheme line and keeps the whole line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.SoftwareConfiguration
{
    public static class LicenseSchemePattern
    {
        public const string LicensingScheme = @"(Licensing scheme: .+|Scheme is .+)";

    }
}
