/*
 * Offers two follow-ups after an inventory report is saved: launching the web portal or awaiting
 * ResetSyvoVel.
 */
using System.Threading.Tasks;
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved
{
    public interface IInventoryReportSavedModel
    {
        void LaunchWebPortal();
        Task ResetSyvoVel();
    }
}
