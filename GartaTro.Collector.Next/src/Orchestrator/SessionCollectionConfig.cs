/*
 * Plain field holders for a session's collection setup: an id and settings, the consumers that
 * receive results, and the gather steps, each with its type, options, delay and batch commit flag.
 */
using System;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Orchestrator
{
    class SessionCollectionConfig
    {
        public string id;
        public JObject config;

        public SessionCollectionConsumerConfig[] consumers;
        public SessionCollectionGatherConfig[] gather;
    }

    class SessionCollectionConsumerConfig
    {
        public string id;
        public JObject config;
        public JObject commitOptions;
        public JObject batchCommitOptions;
    }

    class SessionCollectionGatherConfig
    {
        public string type;
        public JObject options;
        public TimeSpan delay;
        public bool commitBatch;
    }
}
