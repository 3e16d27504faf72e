/*
 * Settings that DossierConnector reads for a scan: the paths to walk, a progress callback, dedup
 * and compression-sample switches, a read size and concurrency limits.
 */
using System;
using System.Collections.Generic;

using GartaTro.AssetType.Dossier.Models;


namespace GartaTro.AssetType.Dossier.Config
{
    public class DossierConfig
    {        
        public IEnumerable<PathInfo> Paths { get; set; }
        public Action<DossierCallbackAction> OnPathsUpdate { get; set; }
        public bool TestForDedup { get; set; }
        public int MaxConcurrentThreads { get; set; }
        /// <summary>
        /// Compression testing is turned on only when this is above zero, and the value is passed
        /// on as the sample share (default 20).
        /// </summary>
        public int PercentageOfFilesToTestForCompression { get; set; } = 20;
        /// <summary>
        /// The default is 8 * 1024 * 1024 = 8,388,608 bytes.
        /// </summary>
        public int FileBytesToBeRead { get; set; } = 8 * (1024 * 1024);
        public int MaxConcurrentPaths { get; set; } = 3;
               
    }
}
