/*
 * Pairs a namespace with a label dictionary, which is null until it is set and holds unique keys.
 */
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class FargateSelector
    {
        public string NameSpace { get; set; }

        public Dictionary<string, string> Labels { get; set; }
    }
}
