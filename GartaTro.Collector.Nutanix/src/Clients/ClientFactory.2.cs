namespace GartaTro.Collector.Nutanix.Clients
{
	#region Using Directives

	using GartaTro.Collector.Nutanix.Exceptions;
	using GartaTro.Collector.Nutanix.Models;
	using GartaTro.Collector.Nutanix.Utilities;
	using GartaTro.Collector.Nutanix.Utilities.Extensions;
	using GartaTro.Collector.Nutanix.Utilities.Logging;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Web;

	#endregion// Using Directives

	/// <summary>
	/// Handles the Factory Instantiation of the Clients
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class ClientFactory : IClientFactory
	{
		#region Fields

		/// <summary>
		/// Kept so each request can rebuild the basic-auth header and the host, port and path of
		/// the URL.
		/// </summary>
		private readonly Credentials _credentials;
		private readonly HttpClient _httpClient;
		private readonly ILogger _logger;

		#endregion // "Fields"

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ClientFactory"/> class.
		/// </summary>
		/// <param name="credentials">The Hypervisor credentials.</param>
		/// <param name="logger">The ILogger for log entries.</param>
		/// <exception cref="System.ArgumentNullException"></exception>
		public ClientFactory(Credentials credentials, ILogger logger)
		{
			Guard.ArgumentIsNotNull(credentials, nameof(credentials));
			_credentials = credentials;
			var _credentialManager = new CredentialManager(_credentials);
			// The handler comes from CredentialManager, so any connection settings it applies hold
			// for every call made through this client; the ten-minute timeout covers slow pages of
			// large collections.
			_httpClient = new HttpClient(_credentialManager.GetClientHandler())
			{ Timeout = TimeSpan.FromMinutes(10) };
			_logger = logger;
		}

		#endregion

		#region METHODS

		/// <summary>
		/// Calls the API asynchronous.
		/// </summary>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="queryParams">Query params to fill up the URI.</param>
		/// <returns>
		/// The REST response
		/// </returns>
		public async Task<HttpResponseMessage> CallApiAsync(string webApiUrl,
			CancellationToken cancellationToken,
			Dictionary<string, string> queryParams = null)
		{
			try
			{
				// Username and password are joined with a colon and Base64-encoded per request, so
				// a change to the credentials object shows up on the next call.
				string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_credentials.Username}:{_credentials.Password}"));
				// Always HTTPS; webApiUrl must start with a slash, since it is appended straight
				// after the port.
				string host = _credentials.PrismElementIp.Contains(':') && !_credentials.PrismElementIp.StartsWith("[") ? "[" + _credentials.PrismElementIp + "]" : _credentials.PrismElementIp;
				UriBuilder uriBuilder = new UriBuilder($"https://{host}:{_credentials.Port}{webApiUrl}");

				if (queryParams != null)
				{
					// Replaces any query already in the URL; a null dictionary leaves the URI as
					// built.
					uriBuilder.Query = ParseQueryStringParams(queryParams);
				}

				var response = await _httpClient.ThreadSafeCallAsync(uriBuilder.Uri,
				   HttpMethod.Get,
				   h =>
				   {
					   h.Authorization = new AuthenticationHeaderValue("Basic", authHeader);
					   h.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				   },
				   cancellationToken);

				// A non-success status is raised here, and the catch below wraps it again, so
				// callers only ever see a ConnectivityException, including on cancellation.
				if (!response.IsSuccessStatusCode)
				{
					var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					response.Dispose();
					throw new ConnectivityException($"Error {(int)response.StatusCode}: '{response.ReasonPhrase}' " +
						 $"on '{response.RequestMessage.RequestUri}' --- Full response content: {json}");
				}

				return response;
			}
			catch (Exception e)
			{
				// The full exception text, including the response body, goes into both the log and
				// the new message.
				_logger.Log(LogLevel.Info, $"Calling API for {webApiUrl} was not successful, failed with exception {e}.");
				throw new ConnectivityException($"Calling API for {webApiUrl} was not successful, failed with exception {e}.");
			}
		}

		/// <summary>
		/// Calls the API given a web API URL and query params asynchronous.
		/// </summary>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <param name="queryParams">The query params.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="usePageCountPagination">To determine which pagination type to use.</param>
		/// <returns>
		/// List of JsonObjects
		/// </returns>
		public async Task<List<JObject>> CallApiWithPaginationAsync(string webApiUrl,
			Dictionary<string, string> queryParams,
			 CancellationToken cancellationToken,
			 bool usePageCountPagination = true)
		{
			List<JObject> responseList = new List<JObject>();
			int totalEntities = 0;
			// The total is read from the first page only; later pages are assumed to report the
			// same count.
			bool hasGrandTotal = false;
			int lastPageCount = 0;

			var apiCallTimer = System.Diagnostics.Stopwatch.StartNew();
			// Element 0 is the current page or offset and element 1 the page size; throws before
			// any request if either is missing or not an integer.
			int[] checkedParams = CheckPaginationQueryParams(webApiUrl, queryParams, usePageCountPagination);

			do
			{
				using var response = await CallApiAsync(webApiUrl, cancellationToken, queryParams);
				// Always true here, since CallApiAsync throws on any failure status.
				if (response.IsSuccessStatusCode)
				{
					var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

					if (!hasGrandTotal)
					{
						totalEntities = GetGrandTotal(content);
						hasGrandTotal = true;
					}
					var pageEntities = GetEntities(content);
					lastPageCount = pageEntities.Count;
					responseList.AddRange(pageEntities);
					if (usePageCountPagination)
					{
						// Page mode steps one page per call: page 1, count 50 goes to page 2, 3
						// and so on.
						checkedParams[0]++;
						// Writes into the caller's dictionary, so after return it holds the page
						// or offset past the last one read.
						queryParams["page"] = checkedParams[0].ToString();
					}
					else
					{
						// Offset mode steps by the length: offset 0, length 100 becomes 100, then
						// 200.
						checkedParams[0] += checkedParams[1];
						queryParams["offset"] = checkedParams[0].ToString();
					}
				}
				else
				{
					var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					throw new ConnectivityException($"Error {(int)response.StatusCode}: '{response.ReasonPhrase}' " +
						$"on '{response.RequestMessage.RequestUri}' --- Full response content: {json}");
				}
			} while (responseList.Count < totalEntities && lastPageCount > 0);

			// Prints whole seconds, then the millisecond part padded to three digits, e.g. 12.045
			// seconds.
			_logger.Log(LogLevel.Info, $"Calling API for {webApiUrl} took {(int)apiCallTimer.Elapsed.TotalSeconds}." +
				$"{apiCallTimer.Elapsed.Milliseconds:D3} seconds");
			return responseList;
		}

		#region QUERY_PARAMS

		/// <summary>
		/// Add url query params to a NameValueCollection
		/// </summary>
		/// <param name="queryParams"></param>
		/// <returns></returns>
		private string ParseQueryStringParams(Dictionary<string, string> queryParams)
		{
			// An empty parsed collection URL-encodes the values when turned back into a string.
			var query = HttpUtility.ParseQueryString(string.Empty);
			foreach (var entry in queryParams)
			{
				query[entry.Key] = entry.Value;
			}

			return query.ToString();
		}

		/// <summary>
		/// Checks the pagination query parameters.
		/// </summary>
		/// <param name="queryParams">The query parameters.</param>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentException">
		/// </exception>
		private int[] CheckPaginationQueryParams(string webApiUrl, Dictionary<string, string> queryParams, bool usePageCountPagination)
		{
			var checkedParams = usePageCountPagination ?
				GetValidatedPaginationParameters(queryParams, webApiUrl, "page", "count") :
				GetValidatedPaginationParameters(queryParams, webApiUrl, "offset", "length");
			return checkedParams;
		}

		/// <summary>
		/// Gets the validated pagination parameters.
		/// </summary>
		/// <param name="queryParams">The query parameters.</param>
		/// <param name="webApiUrl">The web API URL.</param>
		/// <param name="param1">The parameter1.</param>
		/// <param name="param2">The parameter2.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentException">
		/// </exception>
		private int[] GetValidatedPaginationParameters(Dictionary<string, string> queryParams, string webApiUrl, string param1, string param2)
		{

			// Both the position key and the size key are required, matching the mode chosen by the
			// caller.
			if (!queryParams.ContainsKey(param1) || !queryParams.ContainsKey(param2))
			{
				throw new ArgumentException($"Pagination parameters '{param1}' and/or '{param2}' missing for endpoint {webApiUrl}");
			}

			if (!int.TryParse(queryParams[param1], out int param1CurrentValue)
				|| !int.TryParse(queryParams[param2], out int param2Value))
			{
				throw new ArgumentException($"Pagination parameters '{param1}' and/or '{param2}' with wrong values for endpoint {webApiUrl}");
			}

			return new int[] { param1CurrentValue, param2Value };
		}

		/// <summary>
		/// Method to get the GrandTotal (Clusters vs Cluster)
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		private int GetGrandTotal(string result)
		{
			// Two metadata spellings are tried; any failure on the first, including a missing
			// token, falls back to the second.
			try
			{
				//For Targets, policies, Sec.Targets endpoints
				return (int)JObject.Parse(result).SelectToken("metadata").SelectToken("grand_total_entities");
			}
			catch (Exception)
			{
				//For the rest of the endpoints
				return (int)JObject.Parse(result).SelectToken("metadata").SelectToken("grandTotalEntities");
			}
		}
		/// <summary>
		/// Method to get the entities (Clusters vs Cluster)
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		private List<JObject> GetEntities(string result)
		{

			// Pages differ only in metadata naming; the entities list is read through one shared
			// result shape.
			var entities = JsonConvert.DeserializeObject<CommonPaginationResult>(result);
			return entities.Entities;
		}
		#endregion // "QUERY_PARAMS"

		#endregion // "METHODS"

	}
}
