/*
 * Holds only a backup's optional save time, read from date-only responses.
 */
using System;

namespace GartaTro.AssetType.Networker3.Models
{
    internal class Backup
    {
        public DateTime? SaveTime { get; set; }
    }
}
