namespace GartaTro.Collector.Nutanix
{
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using GartaTro.Collector.Nutanix.Models;
	using GartaTro.Collector.Nutanix.Utilities;
	using GartaTro.Collector.Nutanix.Utilities.Extensions;

	/// <summary>
	///  Defines the CredentialsValidator interface
	/// </summary>
	public interface ICredentialManager
	{
		/// <summary>
		/// Validates Credentials
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<bool> ValidateCredentials(CancellationToken cancellationToken);
		/// <summary>
		/// Supplies the handler the HTTP client is built on in ClientFactory.
		/// </summary>
		HttpClientHandler GetClientHandler();
	}
}
