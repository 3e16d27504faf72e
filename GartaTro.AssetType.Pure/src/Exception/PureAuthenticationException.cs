namespace GartaTro.AssetType.Pure.Exception
{
    /// <summary>
    /// The array refused the credentials (user name and password, or the signed token).
    /// </summary>
    public class PureAuthenticationException : System.Exception
    {
        public PureAuthenticationException(string message) : base(message)
        {
        }
    }
}
