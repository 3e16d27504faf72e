using SeltaRio.Controllers.Base;

namespace SeltaRio.Controllers.Interfaces
{
    /// <summary>
    /// Classes that represent links in a chain of contollers
    /// </summary>
    public interface IBelongsToChain
    {        
        /// <summary>
        /// Moves to the next step in the chain
        /// </summary>
        void GoNext(bool GoSecondarySuccessor, LinkedListBaseController caller);

        /// <summary>
        /// Moves to the previous step in the chain
        /// </summary>
        void GoBack();
    }
}
