/*
 * Declares callbacks for a saved Excel file name and for generation errors, each error marked as
 * fatal or not.
 */
namespace SeltaRio.Utility.Inventory
{
    public interface IInventoryCallbacks
    {
        void OnExcelFileSaved(string filename);
        void OnErrorDuringExcelGeneration(string errorMsg, bool fatal);
    }
}
