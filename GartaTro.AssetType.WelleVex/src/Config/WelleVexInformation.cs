/*
 * Details that the adaptor's initialization returns as a JSON object: folder runs fill FolderPath
 * and FilesCount, and host runs fill the rest from the SSH connection.
 */
namespace GartaTro.AssetType.WelleVex.Config
{
    public class WelleVexInformation
    {
        public string FolderPath { get; set; }
        public int FilesCount { get; set; }
        public string Host { get; set; }
        public string User { get; set; }
        public string SeverVersion { get; set; }
        public string Clientversion { get; set; }
        public string ServerEncryption { get; set; }
        public string ServerHmacAlgorithm { get; set; }
        public string KeyExchangeAlgorithm { get; set; }
    }
}
