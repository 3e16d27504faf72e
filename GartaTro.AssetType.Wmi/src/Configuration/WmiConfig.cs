/*
 * Plain holder of a host, a user and a SecureString password.
 */
using System.Security;

namespace GartaTro.AssetType.Wmi.Configuration
{
    public class WmiConfig
    {
        public string Host;
        public string User;
        public SecureString Password;
    }
}
