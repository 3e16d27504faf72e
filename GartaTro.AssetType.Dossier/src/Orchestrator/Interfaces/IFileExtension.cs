/*
 * Maps a file name to its extension string through GetExtension.
 */
namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
    public interface IFileExtension
    {
        string GetExtension(string name);        
    }
}
