/*
 * Like Section, with Id and a JSON-ignored Body, and adds a Message string.
 */
using Newtonsoft.Json;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class Subsection
    {
        public string Id { get; set; }
        [JsonIgnore]
        public string Body { get; set; }
        public string Message { get; set; }
    }
}
