/*
 * One path to scan, with a domain, a user name and a password held as a SecureString.
 */
using System.Security;


namespace GartaTro.AssetType.Dossier.Models
{
    public class PathInfo
    {
        public string Path { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public SecureString Password { get; set; }
    }
}
