/*
 * Summary of a scan's settings and the scanned paths: thread count, PerCmp, buffer size, the dedup
 * flag and basic path info.
 */
using System.Collections.Generic;

using GartaTro.AssetType.Dossier.Models;



namespace GartaTro.AssetType.Dossier.Config
{
    public class DossierInformation
    {        
        public int NumberOfThreads { get; set; }
        public int PerCmp { get; set; }
        public int BufferSize { get; set; }
        public bool Dedup { get; set; }

        public IEnumerable<BasicPathInfo> Paths { get; set; }
    }
}
