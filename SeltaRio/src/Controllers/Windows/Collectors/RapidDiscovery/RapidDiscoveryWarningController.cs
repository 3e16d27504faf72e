/*
 * Builds the rapid discovery warning panel, which uses no state manager. The view model from
 * RapidDiscoveryWarningService is bound to the panel first. Then its caution, credential group and
 * port scanning texts are written into their text blocks through AddTextWithBold at semibold
 * weight, all from that same view model.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Services.Windows.Collectors.RapidDiscovery;
using SeltaRio.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Controllers.Windows.Collectors.RapidDiscovery
{
    /// <summary>
    ///  Main association of Warning panel. 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryWarningController : LinkedListBaseController<_RapidDiscoveryWarningControl, RapidDiscoveryWarningService>
    {
        public RapidDiscoveryWarningController() : base(new _RapidDiscoveryWarningControl())
        {
            _service = new RapidDiscoveryWarningService(this);
            RapidDiscoveryWarningViewModel viewModel = _service.GetViewModel();
            _panel.DataContext = viewModel;

            _panel.CautionText.AddTextWithBold(viewModel.CautionText, FontWeights.SemiBold);
            _panel.CredentialGroupText.AddTextWithBold(viewModel.CredentialGroupsText, FontWeights.SemiBold);
            _panel.PortScanningText.AddTextWithBold(viewModel.PortScanningText, FontWeights.SemiBold);
        }
    }
}
