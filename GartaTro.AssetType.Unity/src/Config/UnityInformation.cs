using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Unity.Config
{
    /// <summary>
    /// Which metrics archives a software version offers and how they are downloaded.
    /// </summary>
    public enum UnityArchiveSelection
    {
        VALDAFEN_UNITY_UNKNOWN,
        VALDAFEN_UNITY_API,
        VALDAFEN_UNITY_API_METRIC,
        VALDAFEN_UNITY_API_ZIP,
        VALDAFEN_UNITY_API_GZ
    }

    /// <summary>
    /// What the adaptor learns of the array.
    /// </summary>
    public class UnityInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Version { get; set; }
        public string SerialNumber { get; set; }
        public UnityArchiveSelection CopyArchivesSelection { get; set; }
        public List<ArchiveFileInfo> ArchiveFiles { get; set; }
    }

    /// <summary>
    /// One metrics archive of GET api/types/archive/instances.
    /// </summary>
    public class ArchiveFileInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public ulong Size { get; set; }
    }

    /// <summary>
    /// The range of the archives the array holds (result of the adaptor's QueryAsync).
    /// </summary>
    public class UnityArchivesInformation
    {
        public DateTime ArchivesStartTime { get; set; }
        public TimeSpan ArchivesDuration { get; set; }
    }

    /// <summary>
    /// A REST reply: {"entries":[{"content":{...}}, ...]}.
    /// </summary>
    public class UnityResponse
    {
        [JsonProperty("entries")]
        public List<Entry> Entries { get; set; }
    }

    public class Entry
    {
        [JsonProperty("content")]
        public JObject Content { get; set; }
    }

    /// <summary>
    /// The clock the adaptor reads (a seam for tests).
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime GetDateTimeUtc();
    }

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetDateTimeUtc() => DateTime.UtcNow;
    }
}
