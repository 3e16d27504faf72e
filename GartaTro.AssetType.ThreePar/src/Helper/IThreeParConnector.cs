/*
 * Contract for running one command text on the array and getting back a string asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.ThreePar.Helper
{
    public interface IThreeParConnector
    {
        /// <summary>
        /// Takes a progress reporter, a cancellation token, an optional flag and a timeout in
        /// seconds that defaults to 0.
        /// </summary>
        Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 0);
    }
}
