/*
 * Picks the step that follows the livestream option based on AppRunner.Settings.OutputOption,
 * relinking itself on every GoNext call before the base class advances. Inventory mode goes to the
 * saved-config step when a saved config was detected and otherwise to server discovery;
 * CreatePackage goes to the kit save step; any other option goes to project naming.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors
{
    public class OpLivestreamOptionStepController : LivestreamOptionStepController
    {
        private readonly LinkedListBaseController _serverDiscoveryController;
        private readonly ProjectNameController _projectNameController;
        private readonly SaveSIOKitController _projectSaveSIOKitController;
        private readonly SavedConfigOptionStepController _savedConfigOptionStepController;

        public OpLivestreamOptionStepController(LinkedListBaseController serverDiscoveryController, ProjectNameController projectNameController, SaveSIOKitController projectSaveSIOKitController, SavedConfigOptionStepController savedConfigOptionStepController)
        {
            _serverDiscoveryController = serverDiscoveryController;
            _projectNameController = projectNameController;
            _projectSaveSIOKitController = projectSaveSIOKitController;
            _savedConfigOptionStepController = savedConfigOptionStepController;
        }

        /// <summary>
        /// Relinking on each call replaces whatever link the owning controller set, so a change to
        /// OutputOption between visits takes effect.
        /// </summary>
        public override void GoNext(bool GoSecondarySuccessor = false, LinkedListBaseController caller = null)
        {
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode)
            {
                if (AppRunner.Settings.SavedConfigDetected)
                {
                    // The owning controller creates this step only when SavedConfigDetected is
                    // true, which is the same condition checked here.
                    SetChainLinks(_savedConfigOptionStepController);
                }
                else
                {
                    SetChainLinks(_serverDiscoveryController);
                }
            }
            else if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.CreatePackage)
            {
                SetChainLinks(_projectSaveSIOKitController);
            }
            else
            {
                SetChainLinks(_projectNameController);
            }

            base.GoNext(GoSecondarySuccessor, caller);
        }
    }
}
