/*
 * Prefixes the wrapped command with pkexec on every read, and passes timeout and options straight
 * through. The prefix is never stored, so setting Command and then reading it gives "pkexec " plus
 * the new text, never a doubled prefix.
 */
using GartaTro.AssetType.Ssh.Contracts;

namespace GartaTro.AssetType.Ssh.Network
{
    public class PkExecCommandDecorator : ISshCommand {
        private readonly ISshCommand _sshCommand;

        public PkExecCommandDecorator(ISshCommand sshCommand) {
            _sshCommand = sshCommand;
        }

        public string Command {
            get { return "pkexec " + _sshCommand.Command; }
            set { _sshCommand.Command = value; }
        }

        public uint TimeoutSeconds {
            get { return _sshCommand.TimeoutSeconds; }
            set { _sshCommand.TimeoutSeconds = value; }
        }

        public SshCommandOptions Options {
            get { return _sshCommand.Options; }
            set { _sshCommand.Options = value; }
        }

        public string ElevationMethod => "pkexec";
    }
}
