/*
 * Livestream option step that chooses its successor just before advancing, based on
 * AppRunner.Settings.OutputOption. The four possible successors are passed to the constructor and
 * relinked on every GoNext call, so a setting changed between calls changes the route.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.SyvoVel
{
    public class OpLivestreamOptionStepController : LivestreamOptionStepController
    {
        private readonly Base.LinkedListBaseController _serverDiscoveryController;
        private readonly Common.ProjectNameController _projectNameController;
        private readonly Common.SaveSIOKitController _projectSaveSIOKitController;
        private readonly SavedConfigOptionStepController _savedConfigOptionStepController;

        public OpLivestreamOptionStepController(Base.LinkedListBaseController serverDiscoveryController, Common.ProjectNameController projectNameController, Common.SaveSIOKitController projectSaveSIOKitController, SavedConfigOptionStepController savedConfigOptionStepController)
        {
            _serverDiscoveryController = serverDiscoveryController;
            _projectNameController = projectNameController;
            _projectSaveSIOKitController = projectSaveSIOKitController;
            _savedConfigOptionStepController = savedConfigOptionStepController;
        }

        public override void GoNext(bool GoSecondarySuccessor = false, Base.LinkedListBaseController caller = null)
        {
            // InventoryMode goes to the saved-config step when a saved configuration was detected
            // and to server discovery otherwise. CreatePackage goes to the SIO kit save step, and
            // every other option goes to the project-name step.
            if (AppRunner.Settings.OutputOption == CollectorRunOutputOptions.InventoryMode)
            {

                if (AppRunner.Settings.SavedConfigDetected)
                {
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

            // The links are replaced before base.GoNext runs, and the caller's arguments are
            // passed on unchanged.
            base.GoNext(GoSecondarySuccessor,caller);
        }
    }
}
