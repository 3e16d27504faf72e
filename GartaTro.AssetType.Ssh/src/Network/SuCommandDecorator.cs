/*
 * Wraps a command so it runs through su as a configured user, piping the stored password into su's
 * standard input. The inner command is single-quoted as the -c argument, and both it and the
 * password are escaped so that embedded quotes cannot end the quoting early.
 */
using System.Security;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.Helpers;

namespace GartaTro.AssetType.Ssh.Network {
    public class SuCommandDecorator : ISshCommand {
        private readonly ISshCommand _sshCommand;
        private readonly SecureString _suPassword;
        private readonly string _suUsername;

        public SuCommandDecorator(ISshCommand sshCommand, string suUsername, SecureString suPassword) {
            _sshCommand = sshCommand;
            _suPassword = suPassword;
            _suUsername = suUsername;
        }

        public string Command {
            // The getter calls UnSecure on every read, and -c passes the quoted text to su as one
            // argument.
            get { return "echo '" + EscapeSingleQuotes(_suPassword.UnSecure()) + "' | su --login " + _suUsername + " -c '" + EscapeSingleQuotes(_sshCommand.Command) + "'"; }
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
            get { return "su"; }
        }

        /// <summary>
        /// Each ' becomes '\'' (close the quote, add an escaped quote, reopen), so it's yields
        /// it'\''s, which the shell reads back as it's. Null passes through unchanged.
        /// </summary>
        private static string EscapeSingleQuotes(string value) {
            return value == null ? value : value.Replace("'", "'\\''");
        }
    }
}
