/*
 * Codes that say why a connection to the array failed.
 */
namespace GartaTro.AssetType.Storwize.Exceptions
{
    public enum StorwizeConnectionError
    {
        /// <summary>
        /// The values are numbered from 0, so this one is also the default value.
        /// </summary>
        AuthenticationFailed,
        ConnectionFailed,
        TimeOut,
        InvalidTarget
    }
}
