/*
 * Data shapes that a collection config deserializes into: each collection names a source, its
 * config, optional consumers with commit options, and gather steps.
 */
using Newtonsoft.Json.Linq;

namespace Collector.Next.Orchestrator
{
    public class SessionCollectionConfig
    {
        public string id;
        public JObject config;
        public SessionCollectionConsumerConfig[] consumers;
        /// <summary>
        /// When null, DoCollection returns right after opening the asset connection, so no
        /// consumers are created and nothing is committed.
        /// </summary>
        public SessionCollectionGatherConfig[] gather;
    }
    public  class SessionCollectionConsumerConfig
    {
        public string id;
        public JObject config;
        public JObject commitOptions;
    }
    public class SessionCollectionGatherConfig
    {
        public string type;
        public JObject options;
    }
}
