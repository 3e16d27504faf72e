using System.Security;

namespace GartaTro.AssetType.PowerProtect.Config
{
    /// <summary>
    /// Connection settings the PowerProtect screen builds (its certificate check reaches
    /// https://{Host}:8443/api/). The asset type that reads them is not in this tree.
    /// </summary>
    public class PowerProtectConfig
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public SecureString Password { get; set; }
    }
}
