/*
 * Holds connection settings; any property a caller leaves unset keeps the default given in its
 * initializer.
 */
namespace GartaTro.AssetType.Compellent.Config
{
    public class CompellentConfig
    {
        public string Host { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }
        public ushort Port { get; set; } = 3033;

        /// <summary>
        /// Defaults to true, so certificate errors are ignored unless a caller sets this to false.
        /// </summary>
        public bool IgnoreServerCertificateErrors { get; set; } = true;
        /// <summary>
        /// Unsigned, so a negative timeout can't be stored; this class does not reject zero.
        /// </summary>
        public uint RequestTimeoutSeconds { get; set; } = 90;

        public bool OnlyDsmAllowed { get; set; } = true;
    }
}
