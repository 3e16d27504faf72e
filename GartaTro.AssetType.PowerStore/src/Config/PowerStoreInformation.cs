using System;
using Newtonsoft.Json;

namespace GartaTro.AssetType.PowerStore.Config
{
    /// <summary>
    /// What initialization learns of the array: the installed release and the appliances.
    /// </summary>
    public class PowerStoreInformation
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public Version SoftwareInstalled { get; set; }
        public PowerStoreInformationInstance[] Instances { get; set; }
    }

    /// <summary>
    /// One appliance of GET appliance.
    /// </summary>
    public class PowerStoreInformationInstance
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// One entry of GET software_installed.
    /// </summary>
    public class PowerStoreSoftwareInstance
    {
        [JsonProperty("release_version")]
        public string ReleaseVersion { get; set; }
    }
}
