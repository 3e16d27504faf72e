/*
 * Actions behind the inventory-saved panel: opening the web portal, and an asynchronous reset that
 * starts a new session and clears settings.
 */
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.InventoryReportSaved
{
    public interface IInventoryReportSavedModel
    {
        /// <summary>
        /// Launch the web portal
        /// </summary>
        void LaunchWebPortal();

        /// <summary>
        /// Do a hard reset to start a new session and remove all settings
        /// </summary>
        /// <returns>A task which completes when the purge has been requested.</returns>
        Task ResetSyvoVel();
    }
}
