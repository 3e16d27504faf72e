/*
 * Without singleline mode LicenseScheme keeps one body line, while Licenses keeps all text after
 * its underline.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class SoftwareConfigurationPattern
    {
        public const string LicenseScheme = @"(License Scheme)\n-{14}\n(.+)";
        public const string Licenses = @"(?s)(Licenses)\n-{8}\n(.+)";
    }
}
