/*
 * Describes one node in an entity tree: its id, name, type, style, parent and whether it roots a
 * node. It is serialized to JSON with one-letter property names. The constructor leaves style and
 * parent null and IsNodeRoot false unless they are given.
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
