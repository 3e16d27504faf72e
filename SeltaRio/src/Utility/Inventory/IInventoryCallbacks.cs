/*
 * Callbacks from Excel generation. They receive the saved file name, or an error message with a
 * fatal flag.
 */

namespace SeltaRio.Utility.Inventory {
    public interface IInventoryCallbacks {
        void OnExcelFileSaved(string filename);
        void OnErrorDuringExcelGeneration(string errorMsg, bool fatal);
    }
}
