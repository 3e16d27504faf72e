namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// Null means the counter was not returned, not zero connections.
    /// </summary>
    public class GeneralStatistics : WMIInstance
    {
        /// <summary>
        /// Number of connections to Microsoft SQL Server.
        /// </summary>
        [Attributes.NameProperty("UserConnections")]
        public ulong? UserConnections { get; set; }
    }
}
