/*
 * One progress update for the caller's callback: the path, running file count and size, the status
 * and its text.
 */
namespace GartaTro.AssetType.Dossier.Models
{ 
    public class DossierCallbackAction
    {
        public string Path { get; set; }
        public long TotalSize { get; set; }
        public long TotalFileCount { get; set; }
        public Orchestrator.Models.PathCollectionStatus Status { get; set; }
        public string StatusMessage { get; set; }

    }
}
