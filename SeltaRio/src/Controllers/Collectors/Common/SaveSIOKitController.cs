/*
 * Save-kit step that prepares its view model on each activation. It marks whether a backup is
 * under way, copies the project name into the file name when bound, runs the name through
 * SiokitHelper.GetUniqueFileName and applies the service's run overrides.
 */
using System.Windows.Controls;

using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Helper;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class SaveSIOKitController : LinkedListBaseController<_SaveSioKitControl, SaveSIOKitService>
    {
        public SaveSIOKitViewModel ViewModel { get; }
        private readonly IStateManager _stateManager;

        public SaveSIOKitController(IStateManager stateManager) : base(new _SaveSioKitControl())
        {
            _service = new SaveSIOKitService(this, stateManager);
            ViewModel = _service.GetViewModel();
            _panel.DataContext = ViewModel;
            _stateManager = stateManager;
        }

        protected override void OnActive()
        {
            ((SaveSIOKitViewModel)_panel.DataContext).IsBeingBackedUp = _service.IsBackingUpUploaded();

            // The copy happens only when the bind flag exists and is true and a project name is
            // stored.
            if (_stateManager.Contains<bool>("BindProjectNameToFileName") && _stateManager.Get<bool>("BindProjectNameToFileName") && _stateManager.Contains<string>("ProjectName"))
            {
                ViewModel.FileName = _stateManager.Get<string>("ProjectName");
                _panel.txtFilename.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            }

            // Runs on every activation, whether or not the name was bound, using the current file
            // path.
            ViewModel.FileName = SiokitHelper.GetUniqueFileName(ViewModel.FileName, ViewModel.FilePath);
            _service.SetCollectorRunOverrides();
        }
    }
}
