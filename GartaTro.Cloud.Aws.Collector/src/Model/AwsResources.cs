/*
 * Holds the responses of every collector keyed by resource group. From them it derives one overall
 * status, a total item count and a typed lookup of a single response. Status folds each response's
 * CollectorStatus together with Combine. WriteAsJson serializes the whole object, so Resources and
 * Status reach the file but TotalItems does not.
 */
namespace GartaTro.Cloud.Aws.Collector.Model
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using GartaTro.Cloud.Aws.Collector.Utilities;
	using GartaTro.Cloud.Aws.Collector.Utilities.Status;

	[System.Serializable]
	public class AwsResources
	{
		public Dictionary<ResourceGroup, CollectorResponseBase> Resources { get; } = new Dictionary<ResourceGroup, CollectorResponseBase>();

		public AwsResources( IEnumerable<KeyValuePair<ResourceGroup, CollectorResponseBase>> collectorResponses )
		{
			Guard.ArgumentIsNotNull( collectorResponses, "collectorResponses" );
			this.Resources.AddRange( collectorResponses );
		}

		public ResourceGroupStatus Status
		{
			get
			{
				// This folds left: with statuses a, b and c the result is a.Combine(b).Combine(c).
				// With no resources, First throws InvalidOperationException.
				ResourceGroupStatus[] statuses = this.Resources.Select( pair => pair.Value.CollectorStatus ).ToArray();
				ResourceGroupStatus result = statuses.First();
				foreach( ResourceGroupStatus status in statuses.Skip( 1 ) )
				{
					result = result.Combine( status );
				}
				return result;
			}
		}

		[JsonIgnore]
		public int TotalItems => this.Resources.Sum( pair => pair.Value.TotalItems );

		public TResponse GetResponse<TResponse>() where TResponse : CollectorResponseBase
		{
			// Single throws if no response, or more than one, is of type TResponse.
			return this.Resources.Select( r => r.Value ).OfType<TResponse>().Single();
		}

		[ExcludeFromCodeCoverage]
		public void WriteAsJson( string path )
		{
			var serializer = new JsonSerializer();
			// File.CreateText overwrites any existing file at path.
			using( TextWriter textWriter = File.CreateText( path ) )
			using( JsonTextWriter writer = new JsonTextWriter( textWriter ) )
			{
				writer.Formatting = Formatting.Indented;
				serializer.Serialize( writer, this );
			}
		}
	}
}
