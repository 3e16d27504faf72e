/*
 * The configuration the Oracle flow hands to the collection session, the folder holding the AWR
 * reports, disk and capacity files; OracleDatabaseConnectionService uses it. The Oracle asset type
 * that reads it is not in the tree, so the session finds no "Oracle" asset type and the flow stops
 * with its connection error.
 */
namespace GartaTro.AssetType.Oracle.Config
{
    public class OracleConfig
    {
        public string Directory { get; set; }
    }
}
