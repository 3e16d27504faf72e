/*
 * A WMI query request whose fields match the scope, queryString and maxRecords parameters of
 * IWmiConnector.Query.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiQuery
    {
        public string Scope { get; set; }
        public string Query { get; set; }
        public uint MaxRecords { get; set; }
    }
}
