/*
 * Contract for reading an Active Directory source. It lists organizational units and finds
 * computer records across the whole directory, in one OU, or in several OUs. The search methods
 * return tasks and take a progress reporter and a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Contracts
{
	public interface IActiveDirectoryDataProvider
	{
		/// <summary>
		/// Unlike the search methods, this returns directly rather than as a task.
		/// </summary>
		IEnumerable<string> GetOrganizationalUnits(CancellationToken cancellationToken);
		Task<IEnumerable<ComputerRecord>> FindAllComputers(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);

		string AdPath { get; }

		Task<IEnumerable<ComputerRecord>> FindAllComputersInOUAsync(string ou, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
		Task<IEnumerable<ComputerRecord>> FindAllComputersInOUsAsync(IEnumerable<string> ous, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken);
	}
}
