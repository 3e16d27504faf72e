/*
 * Implements the wizard's step chain. Each step links forward to a successor and an optional
 * secondary successor, and remembers the step it was reached from. GoNext deactivates the current
 * step and hands off to ProcessGoNext. That method either activates the successor or, if the
 * successor cannot be active, skips it by recursing into the successor's own GoNext. GoBack and
 * GoInitialStep walk the remembered callers backwards. SetChainLinks must wire the chain first;
 * with no successors, GoNext only deactivates.
 */
using SeltaRio.Controllers.Interfaces;
using SeltaRio.Controls.Base;
using SeltaRio.Services.Modals.Base;
using System.Windows;

using ICommand = System.Windows.Input.ICommand;

namespace SeltaRio.Controllers.Base
{
    /// <summary>
    /// Non UI controller implementing a linked list where the current controller knows the previous and 
    /// The next controller owns layout and logic for the Frame and Panel
    /// </summary>
    public abstract class LinkedListBaseController : ILinkedListController, IBelongsToChain
    {
        protected LinkedListBaseController _successor;
        protected LinkedListBaseController _secondarySuccessor;
        /// <summary>
        /// Set only by ProcessGoNext on the step it activates or skips. It is null for the first
        /// step, which CanGoBack and GoInitialStep rely on.
        /// </summary>
        private LinkedListBaseController _caller;

        protected bool _loaded;
        /// <summary>
        /// When true, a skipped step still records a caller and becomes the caller passed onward.
        /// Going back from the next step then lands on it.
        /// </summary>
        protected bool _persistentCaller = false;

        public abstract void SetStepActive(bool ignoreTelemetry = false);

        public abstract void SetStepInactive();

        #region Constructors

        public LinkedListBaseController()
        {
        }
        #endregion Constructors
        #region Properties

        public bool CanGoBack
        {
            get
            {
                return _caller != null;
            }
        }
        #endregion Properties
        #region Methods
        protected virtual void OnLoad()
        {
            _loaded = true;
        }


        protected virtual void OnActive()
        {
        }

        public virtual bool CanBeActive()
        {
            return true;
        }

        public virtual void GoNext(bool GoSecondarySuccessor = false, LinkedListBaseController caller = null)
        {
            SetStepInactive();

            // The secondary link is used only when requested and present. Otherwise the primary
            // successor is taken, and if neither is set, nothing becomes active.
            if (GoSecondarySuccessor && _secondarySuccessor != null)
            {
                ProcessGoNext(_secondarySuccessor, caller);
            }
            else if (_successor != null)
            {
                ProcessGoNext(_successor, caller);
            }
        }

        /// <summary>
        /// Go to the next step in the wizard.  
        /// </summary>
        protected void ProcessGoNext(LinkedListBaseController successor, LinkedListBaseController caller)
        {
            if (successor.CanBeActive())
            {
                // A caller handed down past skipped steps wins over this step. Example: A calls
                // GoNext, B cannot be active, C activates with caller A, so Back on C returns to
                // A.
                successor._caller = (caller == null ? this : caller);
                successor.SetStepActive();
            }
            else
            {
                if (caller == null)
                {
                    caller = this;
                }

                // A persistent skipped step records the incoming caller and replaces it. In the
                // example above, C's caller would become B.
                if (successor._persistentCaller)
                {
                    successor._caller = caller;
                    caller = successor;
                }

                // The recursion runs until a step can be active or the chain ends. It deactivates
                // each skipped step along the way.
                successor.GoNext(caller: caller);
            }
        }

        /// <summary>
        /// Go to the previous step in the wizard.
        /// </summary>
        public void GoBack()
        {
            SetStepInactive();

            if (_caller != null)
            {
                _caller.SetStepActive();
            }
        }

        /// <summary>
        /// Go to the first wizard step.
        /// </summary>
        public void GoInitialStep()
        {
            SetStepInactive();

            if (_caller != null)
            {
                // Recurses through callers until it reaches the step with no caller, which
                // activates itself.
                _caller.GoInitialStep();
            }
            else
            {
                this.SetStepActive();
            }
        }

        /// <summary>
        /// Set successor and secondary successor steps.
        /// </summary>
        public void SetChainLinks(LinkedListBaseController successor = null, LinkedListBaseController secondarySuccessor = null)
        {
            _successor = successor;
            _secondarySuccessor = secondarySuccessor;
        }

        #endregion Methods
    }

    /// <summary>
    /// Non UI controller implementing a linked list where the current controller knows the previous and 
    /// The next controller owns layout and logic for the Frame and Panel
    /// </summary>
    public abstract class LinkedListBasePerformanceController : LinkedListBaseController, ICollectorRunProgress
    {
        #region Methods

        public abstract void SetTargetCommunicationError(DotNetPLog.Target target);

        public abstract void UpdateProgress(DotNetPLog.TargetProgressReport report);

        public abstract void UpdateProgressVMPerformance(int numExecutedVMs);

        #endregion Methods
    }
}
