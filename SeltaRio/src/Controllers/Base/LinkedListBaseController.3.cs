using System.Windows;
using SeltaRio.Controllers.Interfaces;
using SeltaRio.Controls.Base;

namespace SeltaRio.Controllers.Base
{
    /// <summary>
    /// The Chain of Responsibility that links a LinkedList of objects
    /// </summary>
    public abstract class LinkedListBaseController : ILinkedListController, IBelongsToChain
    {
        /// <summary>
        /// The normal next step, chosen unless GoNext asks for the secondary one and it is set.
        /// </summary>
        protected LinkedListBaseController _successor = null;
        protected LinkedListBaseController _secondarySuccessor = null;
        /// <summary>
        /// The step that led here; GoBack and GoInitialStep walk back through this link, and a null
        /// value marks the first step.
        /// </summary>
        private LinkedListBaseController _caller = null;

        protected bool _loaded = false;
        /// <summary>
        /// When true, a skipped step still records its caller and becomes the caller for the steps
        /// after it, so Back stops on it instead of jumping past.
        /// </summary>
        protected bool _persistentCaller = false;

        public bool CanGoBack { get { return _caller != null;} }

        /// <summary>
        /// Derived steps show their panel here; ignoreTelemetry suppresses the telemetry stage
        /// entry.
        /// </summary>
        public abstract void SetStepActive(bool ignoreTelemetry = false);
        public abstract void SetStepInactive();

        protected virtual void OnLoad()
        {
            _loaded = true;
        }

        protected virtual void OnActive()
        {

        }

        /// <summary>
        /// Returning false makes ProcessGoNext skip this step and move on to its successor.
        /// </summary>
        public virtual bool CanBeActive()
        {
            return true;
        }

        /// <inheritdoc />
        public virtual void GoNext(bool GoSecondarySuccessor = false, LinkedListBaseController caller = null)
        {
            // The current step is hidden first, even when there is no successor to show.
            SetStepInactive();                    

            // Falls back to the normal successor when the secondary one is requested but not set.
            if (GoSecondarySuccessor && _secondarySuccessor != null)
            {
                ProcessGoNext(_secondarySuccessor, caller);
            }
            else if(_successor != null)
            {
                ProcessGoNext(_successor, caller);
            }
        }

        /// <summary>
        /// Skips steps that cannot be active, so a run of skipped steps hands the original caller
        /// on to the first step that is shown.
        /// </summary>
        protected void ProcessGoNext(LinkedListBaseController successor, LinkedListBaseController caller)
        {
            //Checks to see if the next step should be skipped
            if (!successor.CanBeActive())
            {
                //if caller is null then this class is causing the issue
                if (caller == null)
                    caller = this;

                // A persistent step records its caller even when skipped, so going back from later
                // steps lands on it.
                if (successor._persistentCaller)
                {
                    successor._caller = caller;
                    caller = successor;
                }

                //Keep going forward with original caller
                successor.GoNext(false, caller);

                // The skipped successor is never made active.
                return; //return without making successor active                                            
            }


            //Set the caller of the successor to either caller if exists, or this if it doesn't
            successor._caller = caller == null ? this : caller;

            // The caller link is set before activation, so the step's activation code can rely on
            // it.
            successor.SetStepActive();
        }

        /// <inheritdoc />
        public void GoBack()
        {
            // With no caller, the step just hides and nothing is shown.
            SetStepInactive();

            if (_caller != null)
                _caller.SetStepActive();

        }

        /// <summary>
        /// Walks the caller links back to the first step and activates only that one.
        /// </summary>
        public void GoInitialStep()
        {
            SetStepInactive();

            if (_caller != null)
                _caller.GoInitialStep();
            else
                SetStepActive();
        }

        /// <summary>
        /// Replaces both links; omitting secondarySuccessor clears it.
        /// </summary>
        public void SetChainLinks(LinkedListBaseController successor, LinkedListBaseController secondarySuccessor = null)
        {
            this._successor = successor;
            _secondarySuccessor = secondarySuccessor;
        }
    }
}
