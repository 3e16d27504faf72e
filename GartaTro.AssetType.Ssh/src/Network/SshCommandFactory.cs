/*
 * Builds an ISshCommand from a string. Only when the options carry RunElevated is it wrapped, in
 * the decorator chosen by the configured ElevationMethod, and sudo and su receive the stored
 * credentials. CreateElevatedCommand forces that flag and delegates here, so both paths share one
 * selection.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.Contracts;

namespace GartaTro.AssetType.Ssh.Network
{
    public class SshCommandFactory {
        private readonly SshConfig _configuration;

        public SshCommandFactory(SshConfig configuration) {
            _configuration = configuration;
        }

        public ISshCommand CreateCommand(string command, SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30) {
            var sshCommand = new SshCommand {
                Command = command,
                Options = options,
                TimeoutSeconds = timeoutSeconds
            };

            if (!options.HasFlag(SshCommandOptions.RunElevated))
            {
                return sshCommand;
            }

            // The match is exact and case-sensitive, so a value such as "Sudo" falls to the
            // default branch.
            switch (_configuration.ElevationMethod)
            {
                case "pkexec":
                    return new PkExecCommandDecorator(sshCommand);
                case "doas":
                    return new DoAsCommandDecorator(sshCommand);
                case "sudo":
                    return new SudoCommandDecorator(sshCommand, _configuration.SshPassword);
                case "su":
                    return new SuCommandDecorator(sshCommand, _configuration.SuUsername, _configuration.SuPassword);
                case "none":
                // The returned command still carries RunElevated in Options even though it is not
                // wrapped.
                default: // Do not elevate the command.
                    return sshCommand;
            }
        }

        public ISshCommand CreateElevatedCommand(string command, SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30) {
            // OR keeps the caller's flags: Quiet (2) becomes 2 | 8 = 10.
            var elevatedOptions = options | SshCommandOptions.RunElevated;
            return CreateCommand(command, elevatedOptions, timeoutSeconds);
        }
    }
}
