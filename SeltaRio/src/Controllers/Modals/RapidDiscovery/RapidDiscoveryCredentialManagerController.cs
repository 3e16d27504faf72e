using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.RapidDiscovery;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Next.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;

namespace SeltaRio.Controllers.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryCredentialManagerController : BaseModalController<RapidDiscoveryCredentialManagerModal, RapidDiscoveryCredentialManagerService>
    {
        #region Constructors
        /// <summary>
        /// Builds a fresh credential manager view model through the service.
        /// </summary>
        public RapidDiscoveryCredentialManagerController(ICredentialGroupsManager credentialGroupsManager, CredentialManagerSource source) 
        {
            _service = new RapidDiscoveryCredentialManagerService(this, credentialGroupsManager, source: source);
            _modal = new RapidDiscoveryCredentialManagerModal
            {
                DataContext = _service.GetViewModel()
            };
        }
        /// <summary>
        /// Reuses an existing view model and takes the window title from it.
        /// </summary>
        public RapidDiscoveryCredentialManagerController(RapidDiscoveryCredentialManagerViewModel viewModel, ICredentialGroupsManager credentialGroupsManager, CredentialManagerSource source )
        {
            _service = new RapidDiscoveryCredentialManagerService(viewModel, this, credentialGroupsManager, source);
            _modal = new RapidDiscoveryCredentialManagerModal();
            RapidDiscoveryCredentialManagerViewModel viewModel1 = _service.GetViewModel();
            _modal.DataContext = viewModel1;
            _modal.Title = viewModel1.WindowTitle;
        }
        #endregion
        #region Public Methods
        public Window GetModal()
        {
            return _modal;
        }
        /// <summary>
        /// Should be called when the window is shown not in Initialize sequence. initialize coordinates are relative the screen that the window is created. We need to center the app on the screen.
        /// </summary>
        public void ReCenter()
        {
            // UpdateLayout runs first, so Width and Height are current before the window is
            // centred.
            _modal.UpdateLayout();
            var helper = new WindowInteropHelper(_modal);
            var screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);

            // the rectangle for the screen, in device pixels
            var rect = screen.WorkingArea;

            // to convert to device-independent units (if you are using the WPF Window class):
            var source = PresentationSource.FromVisual(_modal);

            // M11 converts device pixels to DIPs and is used for both axes. Without a presentation
            // source the scale is 1. For example, at 150% scaling M11 is about 0.667, so a
            // 1920-wide working area becomes 1280 DIPs.
            var matrix = source?.CompositionTarget?.TransformFromDevice;
            double scaleWidth = matrix?.M11 ?? 1;
            _modal.Left = (scaleWidth * rect.Left) + (scaleWidth * rect.Width - _modal.Width) / 2.0;
            _modal.Top = (scaleWidth * rect.Top) + (scaleWidth * rect.Height - _modal.Height) / 2.0;
        }
        #endregion
    }
}
