/*
 * Plain data classes whose lowercase property names serve directly as Newtonsoft.Json keys for an
 * inventory document. InventoryInfo is the root and holds server and disk lists, and each Server
 * nests its apps, guest virtual machines, processes and network cards. Several types carry
 * free-form name/value pairs through custom lists. No class initializes its lists, so an array
 * missing from the JSON leaves that property null, while missing numbers and flags read as 0 and
 * false. A converter writes an IPAddress as its text form and parses it back.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Utility.Json
{


    /// <summary>
    /// One free-form name/value pair; both parts are strings, so typed values must be formatted and
    /// parsed by whoever fills or reads them.
    /// </summary>
    public class CustomAttribute
    {
        public string name { get; set; }
        
        public string value { get; set; }
        
    }

    public class Disk
    {
        public string name { get; set; }
        public long id { get; set; }
        public long clusterId { get; set; }
        public string machineName { get; set; }
        public long blockSize { get; set; }
        public long blocks { get; set; }
        public long blocksFree { get; set; }
        /// <summary>
        /// Each block count is stored as given, and nothing here derives blocksUsed from blocks and
        /// blocksFree, so whoever fills them must keep the three consistent.
        /// </summary>
        public long blocksUsed { get; set; }
        public long records { get; set; }
        public string vendor { get; set; }
        public string hba { get; set; }
        public string wwn { get; set; }
        public bool isClusterDevice { get; set; }
        /// <summary>
        /// Unlike the other members, this property is PascalCase, so with default settings its JSON
        /// key is NumVMs.
        /// </summary>
        public long NumVMs { get; set; }
        public List<CustomAttribute> custom { get; set; }
    }

    public class GuestVMs
    {
        public string name { get; set; }
        public string os { get; set; }
        public string id { get; set; }
        public long vcpus { get; set; }
        public long memory { get; set; }
        public long memoryUsed { get; set; }
        public long diskSizeMB { get; set; }
        public long diskUsedMB { get; set; }
        public bool isRunning { get; set; }
        public long consumedUsedMemory { get; set; }
        public long guestDiskSizeMB { get; set; }
        public long guestDiskUsedMB { get; set; }
        public string evtetoTools { get; set; }
        public string hostname { get; set; }
        public List<CustomAttribute> custom { get; set; }
        /// <summary>
        /// Kept apart from custom, so the two sets of pairs serialize under separate keys.
        /// </summary>
        public List<CustomAttribute> offlineCustom { get; set; }
    }

    public class InstalledApp
    {
        public string name { get; set; }
        public string version { get; set; }
        public bool versionIncluded { get; set; }
        public string servicePack { get; set; }
        public bool servicePackIncluded { get; set; }
    }

    /// <summary>
    /// Declared without an access modifier, so this root type is internal to its assembly.
    /// </summary>
    class InventoryInfo
    {
        public List<Server> servers { get; set; }
        public List<Disk> disks { get; set; }
    }

    public class Nic
    {
        public string parentMachineName { get; set; }
        public string displayName { get; set; }
        public long speed { get; set; }
        public string path { get; set; }
        public long bytesReceived { get; set; }
        public long bytesSent { get; set; }
        public string lastTimestamp { get; set; }
        public List<CustomAttribute> custom { get; set; }
    }

    public class RunningProc
    {
        public string name { get; set; }
        public long cpuTime { get; set; }
        public long memory { get; set; }
        public long readBytes { get; set; }
        public long writeBytes { get; set; }
        public long pageFaults { get; set; }
        public long cpuPercentage { get; set; }
        public long id { get; set; }
    }

    public class Server
    {
        public string name { get; set; }
        public string operatingSystem { get; set; }
        public string protocol { get; set; }
        public string manufacturer { get; set; }
        public string model { get; set; }
        public string serviceTag { get; set; }
        public string domain { get; set; }
        public string clusterName { get; set; }
        public string datacenter { get; set; }
        public long index { get; set; }
        public long connectionErrors { get; set; }
        /// <summary>
        /// physicalMemoryKB and cpuGHz are double, so fractional values survive a round trip,
        /// unlike the long counts.
        /// </summary>
        public double physicalMemoryKB { get; set; }
        public long records { get; set; }
        public long macRecords { get; set; }
        public bool noSupportSplitLatency { get; set; }
        public bool noSupportQueueDepth { get; set; }
        public bool noSupportSaturatedCores { get; set; }
        /// <summary>
        /// JSON keys that start with a digit can't be C# identifiers, so these attributes map them
        /// onto valid property names.
        /// </summary>
        [JsonProperty("1GbInterfaces")]
        public long Gb1Interfaces { get; set; }
        [JsonProperty("10GbInterfaces")]
        public long Gb10Interfaces { get; set; }
        [JsonProperty("100MbInterfaces")]
        public long Mb100Interfaces { get; set; }
        public bool hostsVMs { get; set; }
        public long hostedBy { get; set; }
        public long powerMilliwatts { get; set; }
        public string description { get; set; }
        public double cpuGHz { get; set; }
        public long cores { get; set; }
        public long sockets { get; set; }
        public List<CustomAttribute> custom { get; set; }
        public List<InstalledApp> installedApps { get; set; }
        public List<GuestVMs> guestVMs { get; set; }
        public List<RunningProc> runningProcs { get; set; }
        public List<Nic> nics { get; set; }
    }

    class IPAddressConverter : JsonConverter
    {
        /// <summary>
        /// Matches only IPAddress exactly, so the converter applies to no other type, including
        /// derived ones.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPAddress);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        /// <summary>
        /// Expects a string token: a non-string token fails the cast, and malformed text makes
        /// IPAddress.Parse throw FormatException, which ends deserialization.
        /// </summary>
        public override object ReadJson(JsonReader reader,
            Type objectType, object existingValue, JsonSerializer serializer)
        {
            return IPAddress.Parse((string)reader.Value);
        }
    }

}
