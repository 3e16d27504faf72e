/*
 * Checks input text in a fixed order and throws InvalidAsupException at the first problem; its
 * inner exception names the check that failed. The text-level checks for line ending and
 * truncation run before tokenizing. The general-info checks then run on the section parsed once in
 * Validate. Tokenizing failures surface as the lexer's own MatchNotFoundException, unwrapped.
 */
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Interfaces;
using GartaTro.WelleVex.AsupParser.Parsers.Sections;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser
{
    public class Validator : IValidator
    {
        private readonly string ingest;

        public Validator(string ingest)
        {
            this.ingest = ingest;
        }

        public void Validate()
        {
            ValidateLineEnding();
            ValidateTruncation();

            var generalInfo = GetGeneralInfo();
            // This must stay before the serial and version checks, which dereference generalInfo
            // without a null test.
            ValidateGeneralInfo(generalInfo);
            ValidateSerialNumber(generalInfo);
            // This must precede ValidateVersionSupport, whose Regex.Match throws
            // ArgumentNullException on a null version.
            ValidateVersion(generalInfo);
            ValidateVersionSupport(generalInfo);
        }

        private void ValidateLineEnding()
        {
            // Captures the first line terminator. '.' can consume '\r', but the lazy match stops
            // where "\r\n" first fits, so "abc\r\n" captures "\r\n". Input with no newline
            // captures an empty string and passes.
            var capture = Regex.Match(ingest, @"^(?:.*?)(\r\n|\n)");

            // The comparison is against the running platform's Environment.NewLine, so which
            // ending is rejected depends on where this runs.
            if (capture.Groups[1].Value == Environment.NewLine)
            {
                throw new InvalidAsupException(
                    "Asup is invalid",
                    new LineEndingNotSupportedException("Unsupported Line Ending ASUP"));
            }
        }

        private GeneralInfo GetGeneralInfo()
        {
            var ful = new Lexer(ingest);
            var asupTokens = ful.Tokenize();
            var section = asupTokens.Sections.Find(s => s.Id.Equals("GENERAL INFO"));

            if (section != null)
            {
                var parser = new GeneralInfoParser(section.Id, section.Body);
                return parser.Parse();
            }

            return null;
        }

        private void ValidateGeneralInfo(GeneralInfo generalInfo)
        {
            if (generalInfo == null)
            {
                throw new InvalidAsupException(
                    "Asup is invalid",
                    new SectionNotFoundException("General Info section is not found"));
            }
        }

        private void ValidateSerialNumber(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("SYSTEM_SERIALNO", out string serialNumber);

            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new InvalidAsupException(
                    "Asup is invalid",
                    new SerialNumberNotFoundException("Property Serial Number is not found"));
            }
        }

        private void ValidateVersion(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("VERSION", out string version);

            if (string.IsNullOrEmpty(version))
            {
                throw new InvalidAsupException(
                    "Asup is invalid",
                    new VersionNotFoundException("Property Version is not found"));
            }
        }

        private static void ValidateVersionSupport(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("VERSION", out string version);

            // Only a version number preceded by whitespace is matched. For example, "X 7.9.0"
            // matches 7.9, while "X 7.3.0" matches nothing and throws.
            var groups = Regex.Match(version, @"\s(7\.13|7\.12|7\.11|7\.10|7\.9|7\.8|7\.7|7\.6|7\.5|7\.4|7\.2|7\.1|7\.0|6\.3|6\.2)")
                .Groups;

            if (!groups[1].Success)
            {
                throw new InvalidAsupException(
                    "Asup is invalid",
                    new VersionNotSupportedException("Unsupported DD OS version"));
            }

        }

        private void ValidateTruncation()
        {
            var pattern = @"\[TRUNCATED\]";
            // The literal marker may appear anywhere in the text.
            var isTruncated = Regex.Match(ingest, pattern, RegexOptions.Singleline).Success;

            if (isTruncated)
            {
                throw new InvalidAsupException(
                "Asup is invalid",
                new TruncatedAsupException("Truncation message detected"));
            }
        }
    }
}
