namespace GartaTro.Collector.Nutanix.Collectors
{
	#region Using directives

	using GartaTro.Collector.Nutanix.Models;
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using GartaTro.Collector.Nutanix.Utilities;
	using GartaTro.Collector.Nutanix.Utilities.Progress;

	#endregion // Using directives

	/// <summary>
	///  Defines the Collector interface with a general response
	///
	///  NOTE: Providing code coverage by implementing these as interface methods is
	///        not required (and not possible), since they are simply signatures w/o
	///        any implementation.
	/// </summary>
	public interface ICollector : IDisposable
	{
		#region METHODS

		/// <summary>
		/// The Async method to run the Collector
		/// </summary>
		/// <param name="progressParameters"></param>
		/// <param name="collectStats"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<CollectorResponseBase> InvokeAsync(ProgressParameters progressParameters,
			bool collectStats, CancellationToken cancellationToken);

		/// <summary>
		/// To return the total of endpoints to be extracted
		/// </summary>
		/// <returns></returns>
		int GetTotalActiveEndpoints();
		#endregion // METHODS

		#region PROPERTIES

		/// <summary>
		/// Tells which resource kind this collector gathers.
		/// </summary>
		ResourceType ResourceType { get; }

		#endregion // PROPERTIES
	}

	/// <summary>
	/// Defines the Collector interface with a generic collector response
	/// </summary>
	/// <typeparam name="TResponse"></typeparam>
	public interface ICollector<TResponse> : ICollector where TResponse : CollectorResponseBase
	{
		#region METHODS
		/// <summary>
		/// The Async method to run the Collector
		/// </summary>
		/// <param name="progressParameters"></param>
		/// <param name="collectStats"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<TResponse> InvokeAsync(ProgressParameters progressParameters,
			bool collectStats, CancellationToken cancellationToken);
		#endregion // METHODS
	}

	/// <summary>
	///  Defines the generic main collector interface
	/// </summary>
	public interface IMainCollector : IDisposable
	{
		#region METHODS

		/// <summary>
		/// The Async method to get all the resources
		/// </summary>
		/// <param name="collectorProgress"></param>
		/// <param name="collectStats"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<NutanixResources> GetResourcesAsync(IProgress<IProgressDetails> collectorProgress,
			bool collectStats, CancellationToken cancellationToken);

		#endregion // METHODS
	}
}
