/*
 * Holds the token read from the login response body.
 */
namespace GartaTro.AssetType.NetBackup2.Helpers
{
    public class AuthData
    {
        public string Token { get; set; }
    }
}
