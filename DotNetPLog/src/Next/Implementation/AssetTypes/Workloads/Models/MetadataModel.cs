/*
 * Holds collection metadata: whether a parent collection exists, and the server's GUID.
 */
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class MetadataModel
    {
        public bool HasParentCollection { get; set; }

        public Guid ServerUuid { get; set; }
    }
}
