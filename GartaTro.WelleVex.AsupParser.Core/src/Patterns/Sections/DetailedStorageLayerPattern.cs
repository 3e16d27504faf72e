/*
 * Each pattern anchors a title at the start of a line. Group 2 then takes every following line,
 * empty ones included. Greedy repetition with backtracking makes it stop before the last
 * occurrence of the named next heading.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class DetailedStorageLayerPattern
    {
        public const string StorageShowAll = @"(?m)^(Storage Show All)((?:\n(?:.+)?)+)$(?=\nDisk Show State)";
        public const string ReadHistogram = @"(?m)^(Read Histogram and Verify Statistics)((?:\n(?:.+)?)+)$(?=\nDisk Show SCSI STATS)";
    }
}
