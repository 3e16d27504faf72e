/*
 * Holds the encryption settings object for the DataAtRest resource type and registers it under
 * "Encryption".
 */
using GartaTro.Collector.Nutanix.Collectors;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class DataAtRestResponse : CollectorResponseBase
    {
        public JObject Encryption { get; set; } = new JObject();

        public DataAtRestResponse() : base(NutanixResourceType.DataAtRest) { }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(this.Encryption), this.Encryption);
        }

        /// <summary>
        /// One item when Encryption has at least one property; an empty object, as first created,
        /// counts as zero.
        /// </summary>
        public override int TotalItems => this.Encryption.Count > 0 ? 1 : 0;

    }
}
