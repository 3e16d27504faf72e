/*
 * Creates a waiting modal, optionally tied to a task to complete.
 */
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.PleaseWait
{
    public interface IPleaseWaitModalFactory
    {
        IPleaseWaitModal Get(Task taskToComplete = null);
    }
}
