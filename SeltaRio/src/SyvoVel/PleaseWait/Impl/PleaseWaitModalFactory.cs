/*
 * Builds a wait dialog around a new view model, handing on the optional task whose end raises that
 * view model's YesClicked.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals.QuitModals;
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.PleaseWait.Impl
{
    public class PleaseWaitModalFactory : IPleaseWaitModalFactory
    {
        public IPleaseWaitModal Get(Task taskToComplete = null)
        {
            return new PleaseWaitModal(new PleaseWaitModalViewModel(taskToComplete));
        }
    }
}
