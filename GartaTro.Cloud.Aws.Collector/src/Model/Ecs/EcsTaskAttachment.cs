/*
 * Holds one task attachment. Details is a list of key and value pairs rather than a dictionary, so
 * entry order is kept and duplicate keys are allowed.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsTaskAttachment
    {
        public List<KeyValuePair<string, string>> Details { get; set; }

        public string Id { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }
    }
}
