/*
 * Contract for one asset type's collection flow: it starts connections, begins collection, moves
 * to the collection step with or without immediate upload, receives collection and Excel report
 * results, and reacts to application exit.
 */
using SeltaRio.Controllers.Collectors;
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
