namespace GartaTro.Collector.Nutanix.Clients
{
	using Newtonsoft.Json.Linq;
	using System.Collections.Generic;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Represents HTTP clients to handle web request
	/// </summary>
	public interface IClientFactory
	{
		/// <summary>
		/// Calls the API asynchronous.
		/// </summary>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="queryParams">Query params to fill up the URI.</param>
		/// <returns>
		/// The REST response
		/// </returns>
		Task<HttpResponseMessage> CallApiAsync(string webApiUrl,
			CancellationToken cancellationToken, Dictionary<string, string> queryParams = null);

		/// <summary>
		/// Calls the API given a web API URL and query params asynchronous.
		/// </summary>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <param name="queryParams">The query params.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="usePageCountPagination">To determine which pagination type to use</param>
		/// <returns>
		/// List of JsonObjects
		/// </returns>
		Task<List<JObject>> CallApiWithPaginationAsync(string webApiUrl,
			Dictionary<string, string> queryParams,
			CancellationToken cancellationToken,
			bool usePageCountPagination = true);


	}
}
