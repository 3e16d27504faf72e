/*
 * Plain data holder that groups a raw JSON object, arrays of session collection and consumer
 * settings, and a parallel-run flag.
 */
using Newtonsoft.Json.Linq;

namespace Collector.Next.Orchestrator
{
    public class CollectionConfig
    {
        public JObject config;
        public SessionCollectionConfig[] collect;
        public SessionCollectionConsumerConfig[] consumers;
        public bool runInParalell;
    }
}
