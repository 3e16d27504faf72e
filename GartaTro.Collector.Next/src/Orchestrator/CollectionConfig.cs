/*
 * Plain data holder that pairs raw JSON settings with session collection and consumer entries
 * under a name.
 */
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Orchestrator
{
    class CollectionConfig
    {
        public JObject config;
        public SessionCollectionConfig[] collect;
        public SessionCollectionConsumerConfig[] consumers;
        public string name = "(no name)";
    }
}
