/*
 * Holds shared constants for naming and typing the collected JSON files, and a helper that builds
 * the bracketed log prefix used across the workload classes.
 */
using System.Collections.Concurrent;
using System.Data.SqlClient;
using Collector.Common.Interfaces;
using Collector.Next.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    internal class WorkloadsCollectionUtility
    {

        public static string FileExtension = "json";
        public static string CompressedFileExtension = "gz";
        public static string JsonMimeFileType = "json";
        public static string FileEncoding = "UTF8";
        public static string FileFormat = "text";

        public static string GetLogMessagePrefix(string methodName, string className)
        {
            // For example, class WorkloadsSqlServerAsset and method Gather give
            // "[WorkloadsSqlServerAsset].][Gather]".
            return "[" + className + "].][" + methodName + "]";
        }
    }
}
