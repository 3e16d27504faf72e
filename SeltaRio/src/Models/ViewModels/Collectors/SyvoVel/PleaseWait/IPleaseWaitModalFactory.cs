/*
 * Contract for creating a please-wait dialog, optionally tied to a task whose completion signals
 * it.
 */
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.PleaseWait
{
    public interface IPleaseWaitModalFactory
    {
        IPleaseWaitModal Get(Task taskToComplete = null);
    }
}
