/*
 * Normalizes CRLF to LF and then turns the report into an Asup model. Parse lexes the text and
 * parses the header with HeaderParser. For each section it builds a section parser by reflection
 * from the section's Id and stores the result on the Asup property whose name matches. Any
 * exception during parsing comes back as a result with IsParsed false and a wrapped
 * ParserFailedException instead of being thrown. Validate passes the normalized text to Validator.
 * GetSerialNumber and GetVersion lex the text again on every call and read keys from the GENERAL
 * INFO section.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Extensions;
using GartaTro.WelleVex.AsupParser.Interfaces;
using GartaTro.WelleVex.AsupParser.Parsers;
using GartaTro.WelleVex.AsupParser.Parsers.Sections;
using System;
using System.Reflection;

namespace GartaTro.WelleVex.AsupParser
{
    /// <summary>
    /// This is the main entry for parsing asup
    /// </summary>
    public class Parser : IParser
    {
        private readonly string ingest;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ingest"></param>
        public Parser(string ingest)
        {
            // Normalizing here means the LF-only lexer patterns work on CRLF input. A null input
            // stays null and only fails later, inside Parse or the other methods.
            this.ingest = ingest?.Replace("\r\n", "\n");
        }

        /// <summary>
        /// parse ingest
        /// </summary>
        /// <returns></returns>
        public ParserResult Parse()
        {
            try
            {
                var lexer = new Lexer(this.ingest);
                var tokens = lexer.Tokenize();
                var asup = new Asup
                {
                    Header = new HeaderParser(tokens.Header).Parse()
                };

                // The sections arrive in reverse order. If two sections share an Id, the one that
                // appears first in the text is assigned last and wins.
                tokens.Sections.ForEach(s => SetAsupSection(s, asup));

                return new ParserResult { Asup = asup, IsParsed = true };
            }
            catch (Exception innerException)
            {
                return new ParserResult
                {
                    // currently catching all exceptions
                    IsParsed = false,
                    ParserFailedException = new ParserFailedException("Invalid asup", innerException)
                };
            }
        }

        /// <summary>
        /// If asup is invalid, it will throw exception
        /// </summary>
        public void Validate()
        {
            new Validator(ingest).Validate();
        }

        /// <summary>
        /// returns the serial number from the general info section, or null if that section is not found
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            var generalInfo = GetGeneralInfo();
            if (generalInfo == null)
            {
                return null;
            }
            // TryGetValue leaves the value null when the key is absent, so a missing serial number
            // returns null.
            generalInfo.Properties.TryGetValue("SYSTEM_SERIALNO", out var serialNumber);
            return serialNumber;
        }

        public string GetVersion()
        {
            var generalInfo = GetGeneralInfo();
            if (generalInfo == null)
            {
                return null;
            }
            generalInfo.Properties.TryGetValue("VERSION", out var versionChildPath);
            return versionChildPath;
        }

        private void SetAsupSection(Section section, Asup asup)
        {
            var parsedObj = ParseSection(section.Id, section.Body);
            var parsedObjType = parsedObj.GetType();

            // A section with no matching parser yields a plain object, which has no Id property,
            // so that section is skipped without error.
            var idProperty = parsedObjType.GetProperty("Id");
            if (idProperty != null)
            {
                var idValue = idProperty.GetValue(parsedObj).ToString();
                // For example, the Id "GENERAL INFO" becomes "GeneralInfo". The object is set only
                // if Asup has a property with that exact name; otherwise nothing happens.
                var propertyName = idValue.ToPascalCase();

                var asupPropertyInfo = asup.GetType().GetProperty(propertyName);
                asupPropertyInfo?.SetValue(asup, parsedObj);
            }
        }

        private object ParseSection(string id, string body)
        {
            var pascalCaseId = id.ToPascalCase();
            // The type name is built from the Id, for example GeneralInfoParser, in the named
            // assembly. Type.GetType returns null when the type is not found, which leaves the
            // plain object in place.
            var type = Type.GetType($"GartaTro.WelleVex.AsupParser.Parsers.Sections.{pascalCaseId}Parser, GartaTro.WelleVex.AsupParser.Parsers, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");

            object obj = new object();

            if (type != null)
            {
                // The parser type must have a constructor taking (id, body) and a parameterless
                // Parse method. Otherwise reflection throws, and Parse reports the report as not
                // parsed.
                var instance = Activator.CreateInstance(type, id, body);
                obj = type.GetMethod("Parse").Invoke(instance, null);
            }

            return obj;
        }

        private GeneralInfo GetGeneralInfo()
        {
            var lexer = new Lexer(ingest);
            var tokens = lexer.Tokenize();

            // The match on the Id is exact and case-sensitive against the Id that the lexer
            // trimmed.
            var section = tokens.Sections.Find(s => s.Id == "GENERAL INFO");
            if (section != null)
            {
                return new GeneralInfoParser(section.Id, section.Body).Parse();
            }

            return null;
        }
    }
}
