/*
 * A file-bucket table that also carries a TimeSpan named Past.
 */
using System;


namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
   
    public interface IAgeBasedTableOfFileBuckets : ITableOfFileBuckets
    {
        TimeSpan Past { get; }
    }

}
