/*
 * Holds shared log prefix formatting and the naming and format values used when config JSON is
 * written to temporary files. For example, ("Gather", "WorkloadsSqlServerAsset") gives
 * "[WorkloadsSqlServerAsset].][Gather]".
 */
namespace GartaTro.AssetType.SqlServer
{
    internal class WorkloadsCollectionUtility
    {
        public static string GetLogMessagePrefix(string methodName, string className)
        {
            return $"[{className}].][{methodName}]";
        }

        public static string FileExtension = "json";
        public static string CompressedFileExtension = "gz";
        public static string JsonMimeFileType = "json";
        public static string FileEncoding = "UTF8";
        public static string FileFormat = "text";
    }
}
