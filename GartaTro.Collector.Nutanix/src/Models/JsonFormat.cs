namespace GartaTro.Collector.Nutanix.Models
{
    /// <summary>
    /// Defines how Output JSON data will be organized.
    /// </summary>
    public enum JsonFormat
    {
        /// <summary>
        /// All resources within a single output.
        /// </summary>
        AllInOne = 0,

        /// <summary>
        /// Output organized by resource type.
        /// </summary>
        ByResource = 1,

        /// <summary>
        /// Output organized by API endpoint.
        /// </summary>
        ByEndpoint = 2,
    }
}
