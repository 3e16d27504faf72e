using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GartaTro.Assettype.Dossier.Orchestrator.Collecting;
using GartaTro.Assettype.Dossier.Orchestrator.Data;
using GartaTro.AssetType.Dossier.Config;
using GartaTro.AssetType.Dossier.Helpers;
using GartaTro.AssetType.Dossier.Models;
using GartaTro.AssetType.Dossier.Orchestrator.File;
using GartaTro.AssetType.Dossier.Orchestrator.Utility;
using GartaTro.Collector.Common.Trace;
using Xunit;

namespace GartaTro.AssetType.Dossier.Tests
{
    public class DossierRulesTests
    {
        [Fact]
        public void SizeTable_CountsAFileInTheFirstBucketThatHoldsItsSize()
        {
            var table = new TableOfFileBuckets();
            table.ProcessFileStats(0, false);
            table.ProcessFileStats(4096, true);
            table.ProcessFileStats(4097, false);
            table.ProcessFileStats(long.MaxValue / 2, false);

            Assert.Equal(new long[] { 2, 1 }, table.SizeBuckets.Take(2).Select(b => b.NumberOfFiles));
            Assert.Equal(1, table.SizeBuckets[0].NumberOfCompressedFiles);
            Assert.Equal(1, table.SizeBuckets.Last().NumberOfFiles);
            Assert.Equal(4, table.Counters.NumberOfFiles);
        }

        [Fact]
        public void AgeTables_CountAFileInTheYoungestBandItFitsAndTheOldestOnceOlderThanAll()
        {
            var tables = new TablesByFileMeta();
            tables.ProcessFileStats(TimeSpan.FromHours(-1), 1, false);
            tables.ProcessFileStats(TimeSpan.FromDays(1), 2, false);
            tables.ProcessFileStats(TimeSpan.FromDays(1) + TimeSpan.FromTicks(1), 3, false);
            tables.ProcessFileStats(TimeSpan.FromDays(40 * 365), 4, false);

            Assert.Equal(new long[] { 3, 3 }, tables.Tables.Take(2).Select(t => t.Counters.TotalSizeOfFiles));
            Assert.Equal(4, tables.Tables.Last().Counters.TotalSizeOfFiles);
            Assert.Equal(TimeSpan.FromDays(3650), tables.Tables.Last().Past);
        }

        [Fact]
        public void ExtensionTable_MergesCaseSortsBySizeAndGroupsKnownCategories()
        {
            Assert.Equal(".gz", WindowsFileExtension.GetExtension("logs.tar.gz"));
            Assert.Equal(string.Empty, WindowsFileExtension.GetExtension("README"));
            Assert.Equal(string.Empty, WindowsFileExtension.GetExtension("name."));

            var table = new FileExtensionTable();
            table.ProcessFileExtension(".JPG", 10, true);
            table.ProcessFileExtension(".jpg", 20, false);
            table.ProcessFileExtension(".png", 5, false);
            table.ProcessFileExtension(".xyz", 100, false);
            table.ProcessFileExtension(string.Empty, 1, false);

            var extensions = table.GetSortedCollectionBySize();
            Assert.Equal(new[] { ".xyz", ".jpg", ".png", "" }, extensions.Select(e => e.Extension));
            Assert.Equal(2, extensions.ElementAt(1).NumberOfFiles);
            Assert.Equal(10, extensions.ElementAt(1).TotalSizeOfCompressedFiles);
            var images = Assert.Single(table.GetSortedKnownCollectionsBySize());
            Assert.Equal("Images", images.Category);
            Assert.Equal(35, images.TotalSizeOfFiles);
        }

        [Theory]
        [InlineData("", 0u, 0u)]
        [InlineData("", 1u, 0x514E28B7u)]
        [InlineData("test", 0u, 0xBA6BD213u)]
        [InlineData("Hello, world!", 1234u, 0xFAF6CDB3u)]
        [InlineData("The quick brown fox jumps over the lazy dog", 0u, 0x2E4FF723u)]
        public void Murmur3_MatchesTheReferenceHash(string text, uint seed, uint expected)
        {
            var bytes = Encoding.ASCII.GetBytes("##" + text + "#");

            Assert.Equal(expected, Murmur3_32.Hash(bytes, 2, text.Length, seed));
        }

        [Fact]
        public void Murmur3_OfThreeValuesIsTheHashOfTheirTwelveBytes()
        {
            var bytes = new byte[] { 0x78, 0x56, 0x34, 0x12, 0xFF, 0xFF, 0xFF, 0xFF, 0x01, 0x00, 0x00, 0x80 };

            Assert.Equal(Murmur3_32.Hash(bytes, 0, 12), Murmur3_32.Hash(0x12345678u, 0xFFFFFFFFu, 0x80000001u));
        }

        [Fact]
        public void Trie_ReportsOnlyHashesAlreadyAddedAlsoPastTheSortedLeafLimit()
        {
            var trie = new OptimizedBinaryTrieHash();
            var values = Enumerable.Range(0, 6000).Select(i => 0xABCD0000u | (uint)(i * 7 % 65536)).ToArray();

            Assert.All(values, v => Assert.False(trie.ContainsOrAdd(v)));
            Assert.All(values, v => Assert.True(trie.ContainsOrAdd(v)));
            Assert.False(trie.ContainsOrAdd(0xABCD0001u));
            Assert.True(trie.ContainsOrAdd(0xABCD0001u));
            Assert.False(trie.ContainsOrAdd(0xABCC0000u));
            Assert.False(trie.ContainsOrAdd(uint.MaxValue));
        }

        [Fact]
        public void Document_WritesTheFilledBucketsOfEachPathAndTheSessionWindow()
        {
            var now = DateTime.UtcNow;
            var scanned = new Collection(@"\\filer\share", null) { Start = now.AddMinutes(-5), End = now, DirectoryErrors = 2,
                BackendCompressionTestStatus = TargetPath.BACKEND_COMPRESSION_TEST_STATUS.TESTING_COMPLETE_NO_BACKEND_COMPRESSION };
            scanned.AddFile(1000, now.AddDays(-400), now.AddHours(-2), now.AddDays(-100), ".DOCX", false);
            scanned.AddFile(5000, now.AddHours(-1), now.AddHours(-1), now.AddHours(-1), ".zip", true);
            var neverRan = new Collection(@"D:\data", null);

            var xml = new DossierConnector(new VoidLogger(), new DossierConfig { Paths = new PathInfo[0] }, "1.0")
                .SerializeValdaFenDocument(new DocumentGenerator(new DossierVersion("7.1"), null).CreateDocumentType(new[] { scanned, neverRan }));

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml);
            var root = XDocument.Parse(xml).Root;
            Assert.Equal("7.1", (string)root.Element("CollectorInformation").Attribute("version"));
            Assert.Equal(scanned.Start, (DateTime)root.Element("SessionInformation").Attribute("start"));
            var path = root.Elements("Path").First();
            Assert.Equal(@"\\filer\share", (string)path.Attribute("path"));
            Assert.Equal(("2", "6000", "1", "5000"), ((string)path.Attribute("numberOfFiles"), (string)path.Attribute("sizeOfFiles"),
                (string)path.Attribute("numberOfCompressedFiles"), (string)path.Attribute("sizeOfCompressedFiles")));
            Assert.Equal("2", (string)path.Attribute("directoryErrors"));
            Assert.Equal("0", (string)path.Attribute("fileErrors"));
            Assert.Equal("TESTING_COMPLETE_NO_BACKEND_COMPRESSION", (string)path.Attribute("backendCompression"));
            var bySize = path.Elements().Where(e => e.Name.LocalName == "BySize").ToList();
            Assert.Equal(("4096", "1"), ((string)bySize[0].Attribute("maxFileSize"), (string)bySize[0].Attribute("numberOfFiles")));
            Assert.Equal(("16384", "5000"), ((string)bySize[1].Attribute("maxFileSize"), (string)bySize[1].Attribute("sizeOfFiles")));
            var byModified = path.Elements().Where(e => e.Name.LocalName == "ByModified").ToList();
            Assert.Equal(("24", "5000"), ((string)byModified[0].Attribute("ageInHours"), (string)byModified[0].Attribute("sizeOfFiles")));
            Assert.Equal(("4320", "1000"), ((string)byModified[4].Attribute("ageInHours"), (string)byModified[4].Attribute("sizeOfFiles")));
            Assert.Equal("1000", (string)byModified[4].Elements().First().Attribute("sizeOfFiles"));
            Assert.Equal(new[] { ".zip", ".docx" }, path.Elements().Where(e => e.Name.LocalName == "TopExtensions").Select(e => (string)e.Attribute("extension")));
            Assert.Equal(new[] { "Archives", "Documents" }, path.Elements().Where(e => e.Name.LocalName == "KnownExtensions").Select(e => (string)e.Attribute("category")));
            Assert.Equal("0", (string)root.Elements("Path").Last().Attribute("numberOfFiles"));
        }
    }
}
