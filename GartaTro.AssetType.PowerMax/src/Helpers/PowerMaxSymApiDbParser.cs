/*
 * Reads an array system DB file (symapi_db.bin). The layout read here is the plainest that gives
 * what the adaptor and its callers read: the file opens with ASCII lines, up to its first NUL byte
 * (the rest is not read), and is at least 100 KB long:
 *   SYMAPI_DB <major>.<minor> [<product type>]
 *   SID <SymId> [<model name>]            one line per array
 * The product type is a PowerMaxProductType name (None when left out, Unknown when not listed).
 * Versions from 10.4 on are read only with the SE 10.4 support toggle on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GartaTro.AssetType.PowerMax.Exceptions;
using GartaTro.AssetType.PowerMax.Resources;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.PowerMax.Helpers
{
    public class PowerMaxSymApiDbParser : IPowerMaxSymApiDbParser
    {
        private const string Header = "SYMAPI_DB";
        private const string SidRecord = "SID";
        private const int MinimumFileSize = 100 * 1024;
        private static readonly Version FirstSE104Version = new Version(10, 4);

        public PowerMaxSymApiDbParser(ITrace trace, string filename, bool isSE104SupportEnabled)
        {
            Filename = filename;
            var content = File.ReadAllBytes(filename);
            if (content.Length < MinimumFileSize)
            {
                throw new PowerMaxParserException(Language.SymapiFile_InsufficientSize_Error);
            }

            var textLength = Array.IndexOf(content, (byte)0);
            var lines = Encoding.ASCII.GetString(content, 0, textLength < 0 ? content.Length : textLength)
                .Split('\n')
                .Select(line => line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                .Where(fields => fields.Length > 0)
                .ToList();

            var header = lines.FirstOrDefault();
            if (header == null || header[0] != Header || header.Length < 2)
            {
                throw new PowerMaxParserException(Language.InvalidSymapiFile_Error);
            }

            var version = header[1].Split('.');
            if (version.Length != 2 || !int.TryParse(version[0], out var major) || !int.TryParse(version[1], out var minor))
            {
                throw new PowerMaxParserException(Language.Symapi_Parsing_Error);
            }
            if (!isSE104SupportEnabled && new Version(major, minor) >= FirstSE104Version)
            {
                throw new PowerMaxParserException(Language.Symapi_UnsupportedVersion_Error);
            }

            Major = major;
            Minor = minor;
            Version = header[1];
            ProductType = header.Length < 3 ? PowerMaxProductType.None
                : Enum.TryParse(header[2], true, out PowerMaxProductType productType) ? productType : PowerMaxProductType.Unknown;
            SymIds = lines.Skip(1)
                .Where(fields => fields[0] == SidRecord && fields.Length > 1)
                .Select(fields => new PowerMaxSid(fields[1], major, minor) { ModelName = fields.Length > 2 ? fields[2] : null })
                .ToList();
            if (SymIds.Count == 0)
            {
                throw new PowerMaxParserException(Language.Symapi_NoSymId_Error);
            }

            trace?.Info($"symapi_db v{Version} ({ProductType}): {string.Join(", ", SymIds.Select(s => s.Sid))}");
        }

        public PowerMaxProductType ProductType { get; }
        public int Major { get; }
        public int Minor { get; }
        public string Version { get; }
        public string Filename { get; }
        public List<PowerMaxSid> SymIds { get; }
    }
}
