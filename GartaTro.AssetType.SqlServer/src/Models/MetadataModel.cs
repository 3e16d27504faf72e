/*
 * Carries a parent-collection flag and a server Guid from metadata collection.
 */
using System;

namespace GartaTro.AssetType.SqlServer.Models
{
    public class MetadataModel
    {
        public bool HasParentCollection { get; set; }
        public Guid ServerUuid { get; set; }
    }
}
