/*
 * Describes one entry in a parent-linked entity tree and serializes it to JSON under single-letter
 * keys, so any reader of that JSON must use those keys.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppEntity
    {
        [JsonProperty("i")]
        public string Id { get; set; }
        [JsonProperty("n")]
        public string Name { get; set; }
        [JsonProperty("p")]
        public string ParentId { get; set; }
        [JsonProperty("t")]
        public string Type { get; set; }
        [JsonProperty("s")]
        public string Style { get; set; }
        [JsonProperty("r")]
        public bool IsNodeRoot { get; set; }

        /// <summary>
        /// Only id, name and type are required; style and parentId default to null and isNodeRoot
        /// to false.
        /// </summary>
        public NetAppEntity(string id, string name, string type, string style = null, string parentId = null, bool isNodeRoot = false)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            IsNodeRoot = isNodeRoot;
            Type = type;
            Style = style;
        }
    }
}
