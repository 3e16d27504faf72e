/*
 * Abstract step base that adds a third successor to the primary and secondary links it inherits.
 */
using SeltaRio.Controllers.Base;

namespace SeltaRio.Controllers.Collectors.Common
{
    public abstract class SyvoVelLinkedListController : LinkedListBaseController
    {
        private LinkedListBaseController _tertiarySuccessor;

        public SyvoVelLinkedListController() : base()
        {
        }

        /// <summary>
        /// Deactivates this step first, and moves on only when a third successor has been set;
        /// otherwise it just deactivates.
        /// </summary>
        public void GoTertiarySuccessor(LinkedListBaseController caller = null)
        {
            SetStepInactive();
            if (_tertiarySuccessor != null)
            {
                ProcessGoNext(_tertiarySuccessor, caller);
            }
        }

        public void SetChainLinks(LinkedListBaseController successor, LinkedListBaseController secondarySuccessor = null,
                                    LinkedListBaseController tertiarySuccessor = null)
        {
            _successor = successor;
            _secondarySuccessor = secondarySuccessor;
            // Every call replaces all three links, so omitted arguments reset those links to null.
            _tertiarySuccessor = tertiarySuccessor;
        }
    }
}
