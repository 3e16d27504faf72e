/*
 * Abstract base of each collector result: it fixes the resource group and status at construction
 * and leaves the item count to subclasses.
 */
namespace GartaTro.Cloud.Aws.Collector.Model
{
	using Newtonsoft.Json;
	using GartaTro.Cloud.Aws.Collector.Utilities;
	using GartaTro.Cloud.Aws.Collector.Utilities.Status;

	public abstract class CollectorResponseBase
	{
		protected CollectorResponseBase( ResourceGroup resourceGroup, ResourceGroupStatus status )
		{
			Guard.ArgumentIsNotNull( resourceGroup, "resourceGroup" );
			Guard.ArgumentIsNotNull( status, "status" );
			this.ResourceGroup = resourceGroup;
			this.CollectorStatus = status;
		}

        /// <summary>
        /// All three members are JsonIgnore, so a serialized response carries only its subclass's
        /// data.
        /// </summary>
        [JsonIgnore]
		public ResourceGroup ResourceGroup { get; }

        [JsonIgnore]
		public ResourceGroupStatus CollectorStatus { get; }

		[JsonIgnore]
		public abstract int TotalItems { get; }
	}
}
