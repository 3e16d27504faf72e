/*
 * Holds the connection settings, and Host and User are copied into the asset description.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.GenAI.Config
{
    public class GenAIConfig
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
