/*
 * Settings passed to a commit, holding the target file path.
 */
namespace GartaTro.Consumer.SaveToDossier.Config
{
    public class SaveToDossierCommitOptions
    {
        public string Path { get; set; }
    }
}
