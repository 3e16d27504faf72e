/*
 * Holds the constant string keys for Dossier scan state: scan configuration, path list, file name,
 * file path and verbosity.
 */
namespace SeltaRio.Services.Windows.Collectors.State.Keys
{
    public static class DossierKeys
    {
        public const string ScanConfig = "DossierScanConfig";
        public const string PathList = "DossierPaths";
        public const string FileName = "DossierFileName";
        public const string FilePath = "DossierFilePath";
        public const string Verbosity = "DossierVerbosity";
    }
}
