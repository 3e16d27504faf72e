/*
 * Tokenizes input text, parses the header, then fills the result's properties by reflection, one
 * per section. A section id names both the parser class that reads it and the Asup property that
 * receives its output. Parse reports failures inside the returned result, while GetSerialNumber
 * and GetVersion re-tokenize the text on each call and let lexer exceptions escape.
 */
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Extensions;
using GartaTro.WelleVex.AsupParser.Interfaces;
using GartaTro.WelleVex.AsupParser.Parsers;
using GartaTro.WelleVex.AsupParser.Parsers.Sections;
using System;

namespace GartaTro.WelleVex.AsupParser
{
    public class Parser : IParser
    {
        private readonly string ingest;

        public Parser(string ingest)
        {
            this.ingest = ingest;
        }

        public Core.ParserResult Parse()
        {
            // Any exception from tokenizing, header parsing or a section parser ends here, so
            // callers check IsParsed instead of catching.
            try
            {
                var lexer = new Lexer(ingest);
                var asupTokens = lexer.Tokenize();

                var asup = new Core.Asup();
                var headerParser = new HeaderParser(asupTokens.Header);
                asup.Header = headerParser.Parse();

                asupTokens.Sections.ForEach(s =>
                {
                    SetAsupSection(s, asup);
                });

                return new Core.ParserResult
                {
                    Asup = asup,
                    IsParsed = true
                };
            }
            catch (Exception ex)
            {
                return new Core.ParserResult
                {
                    IsParsed = false,
                    ParserFailedException = new ParserFailedException("Invalid asup", ex)
                };
            }

        }

        public void Validate()
        {
            var validator = new Validator(ingest);
            validator.Validate();
        }

        public string GetSerialNumber()
        {
            var generalInfo = GetGeneralInfo();
            if (generalInfo == null)
            {
                return null;
            }

            // The TryGetValue flag is ignored, and whatever it writes to serialNumber is returned.
            generalInfo.Properties.TryGetValue("SYSTEM_SERIALNO", out string serialNumber);
            return serialNumber;
        }

        public string GetVersion()
        {
            var generalInfo = GetGeneralInfo();
            if (generalInfo == null)
            {
                return null;
            }

            generalInfo.Properties.TryGetValue("VERSION", out string version);
            return version;
        }

        private void SetAsupSection(Core.Section section, Core.Asup asup)
        {
            var obj = ParseSection(section.Id, section.Body);
            // A section with no parser class comes back as a bare object without an Id property,
            // and it is skipped.
            var prop = obj.GetType().GetProperty("Id");

            if (prop != null)
            {
                // Example: a parsed Id of "GENERAL INFO" sets Asup.GeneralInfo; if no such
                // property exists, nothing is set.
                var propName = prop.GetValue(obj).ToString().ToPascalCase();
                asup.GetType().GetProperty(propName)
               ?.SetValue(asup, obj);
            }
        }

        private object ParseSection(string id, string body)
        {
            var typeName = (id.ToPascalCase());

            // Type.GetType returns null for an unknown name, so unmatched sections are left out
            // instead of failing. A matched type must have a constructor taking (id, body) and a
            // parameterless Parse method.
            var type = Type.GetType($"GartaTro.WelleVex.AsupParser.Parsers.Sections.{typeName}Parser, GartaTro.WelleVex.AsupParser.Parsers, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");

            var obj = new object();

            if (type != null)
            {
                var instanceType = Activator.CreateInstance(type, new object[] { id, body });
                obj = type.GetMethod("Parse").Invoke(instanceType, null);
            }

            return obj;
        }

        private GeneralInfo GetGeneralInfo()
        {
            var ful = new Lexer(ingest);
            var asupTokens = ful.Tokenize();
            // Only the first section whose trimmed id is exactly "GENERAL INFO" counts, and the
            // comparison is case-sensitive.
            var section = asupTokens.Sections.Find(s => s.Id.Equals("GENERAL INFO"));

            if (section != null)
            {
                var parser = new GeneralInfoParser(section.Id, section.Body);
                return parser.Parse();
            }

            return null;
        }
    }
}
