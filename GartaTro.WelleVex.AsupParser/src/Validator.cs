/*
 * Checks a report before a full parse. At the first failed check it throws InvalidAsupException,
 * with the specific failure as the inner exception. The line-ending and truncation checks run on
 * the raw text. After that, the text is lexed once and the GENERAL INFO section is parsed. The
 * null check must come before the serial and version checks, which read Properties. The version
 * presence check must come before the support check, because Regex.Match throws on a null version.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Interfaces;
using GartaTro.WelleVex.AsupParser.Parsers.Sections;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser
{
    /// <summary>
    /// When validating, it can throw the following exceptions
    /// InvalidAsupException
    /// SectionNotFoundException
    /// SerialNumberNotFoundException
    /// VersionNotFoundException
    /// TruncatedAsupException
    /// </summary>
    public class Validator : IValidator
    {
        private readonly string ingest;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ingest"></param>
        public Validator(string ingest)
        {
            this.ingest = ingest;
        }

        /// <summary>
        /// Validate the members to ensure asup contains the necessary properties
        /// before initiating a full parse process.
        /// </summary>
        public void Validate()
        {
            ValidateLineEnding();
            ValidateTruncation();
            var generalInfo = GetGeneralInfo();

            ValidateGeneralInfo(generalInfo);
            ValidateSerialNumber(generalInfo);
            ValidateVersion(generalInfo);
            ValidateVersionSupport(generalInfo);
        }

        /// <summary>
        /// Validate for unsupported line ending asups
        /// </summary>
        private void ValidateLineEnding()
        {
            // Captures the line ending of the first line. The text is rejected when that ending
            // is CRLF (the lexer reads LF only). Text with no newline captures an empty string and
            // passes.
            var pattern = "^(?:.*?)(\\r\\n|\\n)";
            var regexMatch = Regex.Match(this.ingest, pattern);
            var lineEnding = regexMatch.Groups[1].Value;

            if (lineEnding == "\r\n")
            {
                throw new InvalidAsupException("Asup is invalid", new LineEndingNotSupportedException("Unsupported Line Ending ASUP"));
            }
        }

        private GeneralInfo GetGeneralInfo()
        {
            var lexer = new Lexer(ingest);
            // Tokenize throws MatchNotFoundException directly, not wrapped in
            // InvalidAsupException, when the header or the sections are missing.
            var tokens = lexer.Tokenize();

            var section = tokens.Sections.Find(s => s.Id == "GENERAL INFO");
            if (section != null)
            {
                return new GeneralInfoParser(section.Id, section.Body).Parse();
            }

            return null;
        }

        private void ValidateGeneralInfo(GeneralInfo generalInfo)
        {
            if(generalInfo == null)
            {
                throw new InvalidAsupException("Asup is invalid", new SectionNotFoundException("General Info section is not found"));
            }
        }

        private void ValidateSerialNumber(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("SYSTEM_SERIALNO", out var sysSerialNo);
            if (string.IsNullOrEmpty(sysSerialNo))
            {
                throw new InvalidAsupException("Asup is invalid", new SerialNumberNotFoundException("Property Serial Number is not found"));
            }
        }

        private void ValidateVersion(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("VERSION", out var version);
            if (string.IsNullOrEmpty(version))
            {
                throw new InvalidAsupException("Asup is invalid", new VersionNotFoundException("Property Version is not found"));
            }
        }

        private static void ValidateVersionSupport(GeneralInfo generalInfo)
        {
            generalInfo.Properties.TryGetValue("VERSION", out var version);
            var match = Regex.Match(version, "\\s(8\\.7|8\\.6|8\\.5|8\\.4|8\\.3|8\\.1|8\\.0|7\\.13|7\\.12|7\\.11|7\\.10|7\\.9|7\\.8|7\\.7|7\\.6|7\\.5|7\\.4|7\\.3|7\\.2|7\\.1|7\\.0)");
            if (!match.Success)
            {
                throw new InvalidAsupException("Asup is invalid", new VersionNotSupportedException("Unsupported DD OS version"));
            }
        }

        private void ValidateTruncation()
        {
            // Fails if the literal text "[TRUNCATED]" appears anywhere in the report.
            var match = Regex.Match(ingest, "\\[TRUNCATED\\]", RegexOptions.Singleline);
            if (match.Success)
            {
                throw new InvalidAsupException("Asup is invalid", new TruncatedAsupException("Truncation message detected"));
            }
        }
    }
}
