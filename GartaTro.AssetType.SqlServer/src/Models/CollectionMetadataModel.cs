/*
 * Two settings kept with collected data: a flag and a server identifier.
 */
using System;

namespace GartaTro.AssetType.SqlServer.Models
{
    public class CollectionMetadataModel
    {
        public bool IsSyvoVelCollection { get; set; }
        public Guid ServerUuid { get; set; }
    }
}
