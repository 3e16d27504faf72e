/*
 * Holds one collected result: collector name, resource label and the body stream.
 */
using System.IO;

namespace GartaTro.Collector.Cohesity.Models
{
    public class CollectorResponse
    {
        public string Collector { get; set; }

        public string Resource { get; set; }

        public Stream Stream { get; set; }
    }
}
