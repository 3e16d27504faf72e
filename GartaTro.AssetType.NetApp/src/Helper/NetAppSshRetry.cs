/*
 * Retries a caller-supplied asynchronous SSH command with a growing delay between tries, logging
 * each failure against the connection's host. The constructor fixes the command, trace and
 * connection info, and ImplementAsync passes the stored command to the delegate on each attempt,
 * returning its first successful result.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Helper;
using Renci.SshNet;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace GartaTro.AssetType.NetApp.Helper
{
    public interface ISshRetriable
    {
        Task<TResult> ImplementAsync<TResult>(int maxAttempts, CancellationToken cancellationToken, Func<string, Task<TResult>> executeCommand);
    }

    public class NetAppSshRetry : ISshRetriable
    {
        string command;
        ITrace trace;
        /// <summary>
        /// The connection info is only used for the host name in warnings.
        /// </summary>
        ConnectionInfo connInfo;

        public NetAppSshRetry(ITrace trace, ConnectionInfo connInfo, string command)
        { 
            Enforce.NotNull(obj: trace, message: "trace");
            Enforce.NotNull(obj: connInfo, message: "connInfo");
            Enforce.NotNull(obj: command, message: "command");


            this.trace = trace;
            this.connInfo = connInfo;
            this.command = command;
        }
        public async Task<TResult> ImplementAsync<TResult>(int maxAttempts, CancellationToken cancellationToken, Func<string, Task<TResult>> executeCommand)
        {
            TResult resultDataModel = default(TResult);           
            var attempts = 0;
            Exception fileException = null;

            while (attempts < maxAttempts)
            {
                cancellationToken.ThrowIfCancellationRequested();
                attempts++;
                try
                {
                    return await executeCommand(command);
                }
                catch (Exception ex)
                {
                    fileException = ex;

                    trace.Warn($"Cannot connect to SSH host {connInfo.Host}...retrying {attempts}");
                    // Waits 1 s after the first failure, 2 s after the second, and so on,
                    // including after the final failure; cancellation during the wait throws.
                    await Task.Delay(1000 * attempts, cancellationToken);
                    continue;
                }
            }

            if (fileException != null)
            {
                throw fileException;
            }

            // Reached only when maxAttempts is zero or negative, returning default(TResult)
            // without running the command.
            return await Task.FromResult(resultDataModel);
        }
    }
}
