/*
 * Result of importing one path: success flag and a message.
 */
namespace Collector.UI.Models.Models.Dossier
{
    public class PathImportSummary
    {
        public string Path { get; set; }

        public bool Successful { get; set; }

        public string Message { get; set; }
    }
}
