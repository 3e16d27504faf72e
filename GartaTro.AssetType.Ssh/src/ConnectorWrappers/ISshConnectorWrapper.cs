/*
 * Contract for running a remote shell command asynchronously and returning its text output, with
 * progress reporting, cancellation, and retry on failure enabled by default.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh.ConnectorWrappers
{
    public interface ISshConnectorWrapper
    {
        Task<string> ExecuteCommand(GartaTro.Ssh.Client.ISshCommand command
                                     , IProgress<IProgressDetails> progressReport
                                     , CancellationToken cancellationToken, bool retryOnFailure = true);
    }
}
