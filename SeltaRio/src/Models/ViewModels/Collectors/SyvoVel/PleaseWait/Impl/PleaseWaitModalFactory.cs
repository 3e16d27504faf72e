/*
 * Wraps a new please-wait view model in a PleaseWaitModal. When a task is given, the view model
 * raises YesClicked once that task ends.
 */
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Models.ViewModels.Collectors.SyvoVel.PleaseWait;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.PleaseWait.Impl
{
    public class PleaseWaitModalFactory : IPleaseWaitModalFactory
    {
        public IPleaseWaitModal Get(Task taskToComplete = null) 
            => new PleaseWaitModal(new PleaseWaitModalViewModel(taskToComplete));
    }
}
