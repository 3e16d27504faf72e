/*
 * Consumer configuration whose path defaults to the process's current working directory.
 */
using System.IO;

namespace GartaTro.Consumer.SaveToDossier.Config
{
    public class SaveToDossierConfig
    {
        public string Path { get; set; }

        public SaveToDossierConfig()
        {
            this.Path = Directory.GetCurrentDirectory();
        }
    }
}
