/*
 * Controls the PowerMax SymID selection step. The constructor binds the panel to the service's
 * view model and turns its first paragraph into hyperlinked text. OnActive fills the SymID list
 * from the asset adaptor stored in the StateManager, but only when the list exists and is empty.
 * Each listed SymID is a radio button whose selection calls the service's SymIdSelected with a
 * PowerMaxSid built from that ID and the parsed major and minor version. After filling, one entry
 * is chosen automatically: a SymID saved in the state under SelectedSymId if present, otherwise
 * the first entry whose Status is true.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.PowerMax.Helpers;
using GartaTro.Collector.Common.Exceptions;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class SymIdAndFamilySelectionController : LinkedListBaseController<_SymIdSelectionControlV2, SymIdAndFamilySelectionService>
    {
        private readonly StateManager _stateManager;
        private const string GartaTroSupportLink = @"https://support.vendor.example/hc/en-us/sections/360012123313";

        protected TargetManager _targetManager = TargetManager.Instance;

        public SymIdAndFamilySelectionController(StateManager stateManager, CollectorProcessController controller) : base(new _SymIdSelectionControlV2())
        {
            _service = new SymIdAndFamilySelectionService(this, stateManager, controller);
            _panel.DataContext = _service.GetViewModel();
            var viewModel = (SymIdSelectionViewModel)_panel.DataContext;
            _panel.AddHyperlinkText(ref Panel.txbParagraphOne, viewModel.ParagraphOneText);
            _stateManager = stateManager;
        }

        protected override void OnActive()
        {
            var viewModel = (SymIdSelectionViewModel)_panel.DataContext;
            _stateManager.Get<bool>("IsSelectedBinFileChanged");
            // load only if empty and not loaded
            if (viewModel.SymIdList?.Count() == 0)
            {
                // Loading happens only for a non-null list with zero items: a null SymIdList makes
                // the comparison false and skips loading, and a list filled by an earlier
                // activation is left alone, so returning to this step does not duplicate entries.
                var assetAdaptor = _stateManager.Get<GartaTro.Collector.Next.Interfaces.IAssetAdaptor>("AssetAdaptor");
                // The query waits for the parsed SymAPI database information, which supplies the
                // SymIDs and the major and minor version shared by all of them.
                var info = assetAdaptor.QueryAsync<GartaTro.AssetType.PowerMax.Helpers.IPowerMaxSymApiDbParser>(null, System.Threading.CancellationToken.None).Result;
                foreach (var symId in info.SymIds)
                {
                    // Each entry's selection lambda captures its own symId, and all entries share
                    // the group "symId".
                    var sid = new VMAXFileValidationResultViewModel
                    {
                        SymId = new Utility.CustomObjects.RadioButtonObject<string>(x => _service.SymIdSelected(new GartaTro.AssetType.PowerMax.Helpers.PowerMaxSid(symId.Sid, info.Major, info.Minor)))
                        {
                            Text = symId.Sid,
                            Value = symId.Sid,
                            Group = "symId"
                        },
                        ModelNumber = symId.ModelName,
                        ModelId = symId.ModelId,
                        StatusMessage = symId.StatusMessage,
                        Status = symId.Status,
                        IsSelected = symId.IsSelected
                    };
                    viewModel.SymIdList.Add(sid);
                }

                if (viewModel.SymIdList.Count > 0)
                {
                    // A SymID saved in the state wins over automatic choice; its text is used to
                    // rebuild the PowerMaxSid with the current version numbers.
                    SeltaRio.Models.ViewModels.Entities.VMAXFileValidationResultViewModel validationResult = _stateManager.Contains<SeltaRio.Models.ViewModels.Entities.VMAXFileValidationResultViewModel>("SelectedSymId") ? _stateManager.Get<SeltaRio.Models.ViewModels.Entities.VMAXFileValidationResultViewModel>("SelectedSymId") : null;
                    if (validationResult != null)
                    {
                        validationResult.IsSelected = true;
                        _service.SymIdSelected(new GartaTro.AssetType.PowerMax.Helpers.PowerMaxSid(validationResult.SymId.Text, info.Major, info.Minor));
                        // Returning here keeps the fallback below from selecting a second entry.
                        return;
                    }

                    // Without a saved choice the first entry with a true Status is selected; with
                    // statuses false, true, true the second entry is chosen, and if none is true
                    // nothing is selected and the service is not called.
                    var sid = viewModel.SymIdList.Where(x => x.Status).FirstOrDefault();
                    if (sid != null)
                    {
                        sid.IsSelected = true;
                        _service.SymIdSelected(new GartaTro.AssetType.PowerMax.Helpers.PowerMaxSid(sid.SymId.Text, info.Major, info.Minor));
                    }
                }
            }
        }
    }
}
