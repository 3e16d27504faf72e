/*
 * Runs a command remotely and returns trimmed output, or null for failed Optional commands.
 */
namespace GartaTro.Ssh.Client;

public interface ISshConnector
{
    Task<string?> ExecuteCommand(ISshCommand command, CancellationToken cancellationToken, bool retryOnFailure = true);
}
