/*
 * Single action: opening the web portal, as IInventoryReportSavedModel also offers.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    public interface IMetaFile
    {
        void LaunchWebPortal();
    }
}
