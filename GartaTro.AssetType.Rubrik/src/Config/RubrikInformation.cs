namespace GartaTro.AssetType.Rubrik.Config
{
    /// <summary>
    /// Information about the Rubrik adaptor.
    /// </summary>
    public class RubrikInformation
    {
        /// <summary>
        /// Gets or sets the Host.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Gets or sets the User.
        /// </summary>
        public string User { get; set; }
    }
}
