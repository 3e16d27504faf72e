/*
 * Builds the view model for the collection method step, picks the note texts by the collection
 * type held in state, then fills the labels, buttons and default choice that both products share.
 * The view model is cached after the first call, so later calls skip the lookup in state. Next
 * turns the selected option into a flag for the controller. Back and Cancel either return through
 * the controller or reset the collector run.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Services.Collectors.Shared
{
    /// <summary>
    /// Step where NetWorker and NetBackup users choose between API collection and the legacy script
    /// collection.
    /// </summary>
    public class CollectionMethodSelectionService : BaseModalService<CollectionMethodSelectionController, CollectionMethodSelectionViewModel>
    {
        public CollectionMethodSelectionService(CollectionMethodSelectionController controller)
            : base(controller)
        {
        }

        /// <summary>
        /// Built once, so later calls keep the user's choice.
        /// </summary>
        public CollectionMethodSelectionViewModel GetViewModel(IStateManager stateManager)
        {
            // Because of this early return, a different "CollectionType" put in state after the
            // first call does not change the notes shown.
            if (this._viewModel != null)
                return this._viewModel;

            // The "CollectionType" entry must hold a CollectionType value before this step opens.
            var collectionType = stateManager.Get<CollectionType>("CollectionType");
            // Only NetWorker and NetBackup create the view model. Any other type leaves _viewModel
            // null, and the assignments below then throw.
            switch (collectionType)
            {
                // Each builder assigns a new view model with only product-specific notes. The
                // shared texts below are set afterwards, so both products get the same labels and
                // buttons.
                case CollectionType.Networker:
                    BuildNetWorker();
                    break;
                case CollectionType.Netbackup:
                    BuildNetBackup();
                    break;
            }

            // The header and option labels are fixed literals, unlike the button texts, which come
            // from the string table.
            _viewModel.HeaderText = "Select Collection Method";
            _viewModel.ApiCollectionLabel = "API Collection (recommended)";
            _viewModel.ScriptCollectionLabel = "Script Collection (legacy)";
            _viewModel.BackButtonText = Strings.GetString(Strings.StringIndex.BackButtonText);
            _viewModel.CancelButtonText = Strings.GetString(Strings.StringIndex.CancelButtonText);
            _viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.NextButtonText);
            // API is the default choice.
            _viewModel.RunOption = new NotifyObject<CollectorMethodOptions>() { Value = CollectorMethodOptions.Api };
            _viewModel.UnregisteredRestriction = MetaFileHelper.IsUnregisteredUser;
            // Back is enabled for every collection type that reaches this step.
            _viewModel.CanGoBack = true;
            // Next has no can-execute check. RunOption already holds Api, so a value is always
            // there to read.
            _viewModel.NextButtonAction = new RelayCommand(x => this.GoNextStep(_viewModel));
            _viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));
            _viewModel.BackButtonAction = new RelayCommand(x => this._controller.GoBack());
            return this._viewModel;
        }

        private void BuildNetWorker()
        {
            _viewModel = new CollectionMethodSelectionViewModel
            {
                ApiCollectionNotes = "This is the latest version of the NetWorker collection and should be used for all NetWorker OS versions running 19.1 or greater.",
                ScriptCollectionNotes = "This is a legacy version of the NetWorker collection and should only be used for NetWorker OS versions from 7.x to 18.x. Do not use for versions 19.1 or greater. Many features in the API collection are not available in this legacy collection."
            };
        }

        private void BuildNetBackup()
        {
            _viewModel = new CollectionMethodSelectionViewModel
            {
                ApiCollectionNotes = "This is the latest version of the NetBackup collection and should be used for all NetBackup OS versions 8.1.1 or greater.",
                ScriptCollectionNotes = "This is a legacy version of the NetBackup collection and should only be used for NetBackup OS versions from 7.x to 8. Do not use for versions 8.1.1 or greater. Many features in the API collection are not available in this legacy collection."
            };
        }

        /// <summary>
        /// Reads the option from the view model passed in, not from the cached field.
        /// </summary>
        public void GoNextStep(CollectionMethodSelectionViewModel viewModel)
        {
            // The controller gets only a script-or-not flag; any option other than Script counts
            // as API.
            bool isCollectionScript = viewModel.RunOption.Value == CollectorMethodOptions.Script;
            _controller.GoNext(isCollectionScript);
        }
    }
}
