/*
 * Prefixes the wrapped command with doas on every read, forwards timeout and options unchanged,
 * and reports "doas" as its elevation method.
 */
using GartaTro.AssetType.Ssh.Contracts;

namespace GartaTro.AssetType.Ssh.Network {
    public class DoAsCommandDecorator : ISshCommand {
        private readonly ISshCommand _sshCommand;

        public DoAsCommandDecorator(ISshCommand sshCommand) {
            _sshCommand = sshCommand;
        }

        public string Command {
            // The prefix is built on each get and never stored, so repeated reads, or a set
            // followed by a get, do not stack prefixes.
            get { return "doas " + _sshCommand.Command; }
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

        public string ElevationMethod {
            get { return "doas"; }
        }
    }
}
