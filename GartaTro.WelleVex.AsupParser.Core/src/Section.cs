/*
 * Holds a section's Id and raw Body. Body is excluded from Newtonsoft JSON output.
 */
using Newtonsoft.Json;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class Section
    {
        public string Id { get; set; }
        [JsonIgnore]
        public string Body { get; set; }
    }
}
