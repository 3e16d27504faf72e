/*
 * The inventory-report-saved panel of the server flow (V2); its view model raises Next/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.InventoryReportSaved
{
    public interface IInventoryReportSavedView : IWizardPanelControl
    {
    }
}
