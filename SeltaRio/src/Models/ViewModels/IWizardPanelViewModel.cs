/*
 * Base for every wizard panel view model: Back, Next and Cancel events, plus an async hook that is
 * told which view's visibility changed; panels are disposable.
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
