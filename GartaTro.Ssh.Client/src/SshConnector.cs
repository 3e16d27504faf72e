/*
 * Runs an ISshCommand on the remote host through an ISshClient, connecting first if needed, and
 * returns the trimmed output. ExecuteCommand wraps ExecuteCommandInternal in up to three attempts
 * with a growing pause between them. ExecuteCommandInternal and EnsureConnected turn SSH.NET
 * authentication failures and socket failures into this library's typed exceptions. An exit status
 * of 124, or a command running past its TimeoutSeconds, becomes SshTimeoutException. Commands
 * flagged Optional return null on their first
 * failure.
 */
using GartaTro.Ssh.Client;
using GartaTro.Ssh.Client.Exceptions;
using Renci.SshNet.Common;

namespace GartaTro.Ssh.Client;
public class SshConnector : ISshConnector
{
    private readonly ISshClient _sshClient;
    private const int MaxRetryAttempts = 3;

    public SshConnector(ISshClient sshClient)
    {
        _sshClient = sshClient ?? throw new ArgumentNullException(nameof(sshClient));
    }

    public async Task<string?> ExecuteCommand(ISshCommand command, CancellationToken cancellationToken, bool retryOnFailure = true)
    {
        if (command == null)        
            throw new ArgumentNullException(nameof(command));            

        var maxAttempts = retryOnFailure ? MaxRetryAttempts : 1;
        Exception? lastException = null;

        // With retries on, failures on attempts 1 and 2 are caught and followed by a wait. A
        // failure on attempt 3, or on the single attempt when retries are off, fails the retry
        // filter and escapes the loop as the original exception.
        for (var attempt = 1; attempt <= maxAttempts; attempt++)
        {
            try
            {
                return await ExecuteCommandInternal(command, cancellationToken);
            }
            catch (Exception) when (command.Options.HasFlag(SshCommandOptions.Optional))
            {
                // The Optional filter is tested before the retry filter, so an Optional command is
                // never retried; any exception, typed ones included, becomes null.
                return null;
            }
            catch (Exception ex) when (attempt < maxAttempts && retryOnFailure )
            {
                lastException = ex;
                // The backoff grows linearly: 100 ms after attempt 1 and 200 ms after attempt 2. A
                // cancelled token ends the wait with a cancellation exception.
                await Task.Delay(100 * attempt, cancellationToken);
            }
        }

        throw lastException ?? new InvalidOperationException("Command execution failed");
    }

    private async Task<string?> ExecuteCommandInternal(ISshCommand command, CancellationToken cancellationToken)
    {
        try
        {
            EnsureConnected();

            // Only the text is sent. Reading Command on a decorator builds the full elevated shell
            // line at this point.
            using var sshCommand = _sshClient.CreateCommand(command.Command);
            if (command.TimeoutSeconds > 0)
                sshCommand.CommandTimeout = TimeSpan.FromSeconds(command.TimeoutSeconds);

            // Execute the command asynchronously
            var result = await Task.Run(() => sshCommand.Execute(), cancellationToken);

            // Any other exit status, non-zero included, still returns the output normally.
            if (sshCommand.ExitStatus == 124) //124 generally means timeout
            {
                throw new SshTimeoutException(command.Command);
            }
           
            // Trimming removes surrounding whitespace such as the trailing newline; a null result
            // stays null.
            return result?.Trim();
        }
        catch (Renci.SshNet.Common.SshAuthenticationException ex)
        {
            throw new GartaTro.Ssh.Client.Exceptions.SshAuthenticationException("SSH authentication failed", ex);
        }
        catch (System.Net.Sockets.SocketException ex)
        {
            throw new GartaTro.Ssh.Client.Exceptions.SshConnectionException("SSH connection failed", ex);
        }
        catch (SshOperationTimeoutException)
        {
            throw new SshTimeoutException(command.Command);
        }
    }

    /// <summary>
    /// Connects lazily, on first use or whenever the client reports it is not connected. The typed
    /// exceptions thrown here are not SSH.NET or socket exceptions, so the outer catches pass them
    /// through unchanged.
    /// </summary>
    private void EnsureConnected()
    {
        if (!_sshClient.IsConnected)
        {
            try
            {
                _sshClient.Connect();
            }
            catch (Renci.SshNet.Common.SshAuthenticationException ex)
            {
                throw new GartaTro.Ssh.Client.Exceptions.SshAuthenticationException("SSH authentication failed", ex);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw new GartaTro.Ssh.Client.Exceptions.SshConnectionException("SSH connection failed", ex);
            }
        }
    }
}
