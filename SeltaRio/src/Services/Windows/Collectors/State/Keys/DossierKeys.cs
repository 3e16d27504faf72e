/*
 * Const state keys whose values differ from the member names, for example PathList is stored as
 * DossierPaths. Search by value when tracing stored state.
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
