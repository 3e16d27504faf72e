/*
 * Contract for an asset type: its CollectionType, starting connection and collection, choosing the
 * collection chain, and handling completion, Excel report and exit callbacks.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Base
{
    public interface IAssetTypeController
    {
        CollectionType AssetType { get; }
        void BeginCollection();
        void GoToCollection(bool uploadNow);
        void StartConnection();
        void CollectionComplete(ProgressStatus status, string fileName = "");
        void CollectionStarted();
        void ExcelReportComplete(string fileName);
        void ExcelReportError(string error, bool fatal);
        void OnApplicationExit();
    }
}
