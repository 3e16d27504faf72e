using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStorageLayer;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `DetailedStorageLayer` section from an ASUP file
    /// </summary>
    public class DetailedStorageLayerParser : ParserBase<DetailedStorageLayer>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `DetailedStorageLayer` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public DetailedStorageLayerParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `DetailedStorageLayer` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`DetailedStorageLayer`</returns>
        public override DetailedStorageLayer Parse()
        {
            var storageShowAll = ParseStorageShowAll();

            return new DetailedStorageLayer {
                Id = id,
                Body = ingest,
                StorageShowAll = storageShowAll
            };
        }

        private StorageShowAll ParseStorageShowAll()
        {
            // Starting at the title line, this takes every following line (empty ones included) up
            // to the line just before "Disk Show State"; if that heading is absent the match fails
            // and both groups are empty.
            var match = Regex.Match(ingest, @"(?m)^(Storage Show All)((?:\n(?:.+)?)+)$(?=\nDisk Show State)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var storageShowAll = new StorageShowAllParser(title, items).Parse();

            return storageShowAll;
        }
    }
}
