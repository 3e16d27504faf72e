/*
 * Describes the asset, and the adaptor's initialization serializes it to JSON with each property
 * as a key.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.GenAI.Config
{
    public class GenAIInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Model { get; set; }
        public string Version { get; set; }
        public string SerialNumber { get; set; }
    }
}
