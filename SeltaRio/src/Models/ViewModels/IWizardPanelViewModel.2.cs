/*
 * Disposable wizard panel view model with Back, Next and Cancel events and an async callback for
 * changes in view visibility.
 */
using SeltaRio.Controls.Base;
using System;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels
{
    public interface IWizardPanelViewModel : IDisposable
    {
        event EventHandler BackClicked;
        event EventHandler NextClicked;
        event EventHandler CancelClicked;

        Task OnViewVisibilityChanged(IWizardPanelControl relatedView);
    }
}
