/*
 * Wraps a command so that sudo -S reads the stored password from standard input, echoed ahead of
 * it. Only the password is quoted and escaped; the inner command follows sudo unquoted, so the
 * remote shell parses it as sudo's arguments.
 */
using System.Security;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.Helpers;

namespace GartaTro.AssetType.Ssh.Network {
    public class SudoCommandDecorator : ISshCommand {
        private readonly ISshCommand _sshCommand;
        private readonly SecureString _sudoPassword;

        public SudoCommandDecorator(ISshCommand sshCommand, SecureString sudoPassword) {
            _sshCommand = sshCommand;
            _sudoPassword = sudoPassword;
        }

        public string Command {
            // The C# "\\n" puts a literal \n inside the single-quoted printf format, and printf turns
            // it into the newline that ends the password line for sudo; the password itself is
            // passed as a %s argument, so its backslashes stay as they are.
            get { return "printf '%s\\n' '" + EscapeSingleQuotes(_sudoPassword.UnSecure()) + "' | sudo -S " + _sshCommand.Command; }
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
            get { return "sudo"; }
        }

        private static string EscapeSingleQuotes(string value) {
            return value == null ? value : value.Replace("'", "'\\''");
        }
    }
}
