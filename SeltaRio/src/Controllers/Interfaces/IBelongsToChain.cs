/*
 * Lets a wizard step be moved forward or back within the step chain.
 */
using SeltaRio.Controllers.Base;

namespace SeltaRio.Controllers.Interfaces
{
    public interface IBelongsToChain
    {
        void GoNext(bool GoSecondarySuccessor, LinkedListBaseController caller);
        void GoBack();
    }
}
