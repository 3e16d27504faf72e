/*
 * Maps a SQL server; State comes from properties.state, and the other fields come from same-named
 * top-level keys.
 */
using Newtonsoft.Json;

namespace GartaTro.Azure.Common.Models
{
    public class Server
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Kind { get; set; }
        
        [JsonProperty(PropertyName = "properties.state")]
        public string State { get; set; }
    }
}
