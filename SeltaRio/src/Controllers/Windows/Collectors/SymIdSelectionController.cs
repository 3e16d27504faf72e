/*
 * Fills a SymId selection step with one radio-button entry per SymId stored in the settings data
 * context, the first time the step becomes active. Each entry carries the array's model number,
 * and its radio button reports its own Sid to the service when picked. When at least one entry
 * exists, the first one is preselected.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Windows;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Storage.VMAX;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class SymIdSelectionController : LinkedListBaseController<_SymIdSelectionControl, SymIdSelectionService>
    {
        protected TargetManager _targetManager = TargetManager.Instance;
        public SymIdSelectionController(CollectionType scanType) : base(new _SymIdSelectionControl())
        {
            _service = new SymIdSelectionService(this);
            // The view model is bound in the constructor so that OnActive can read it back from
            // the panel's DataContext.
            _panel.DataContext = _service.GetViewModel();
        }
        protected override void OnActive()
        {
            SymIdSelectionViewModel vm = (SymIdSelectionViewModel)_panel.DataContext;
            // Entries are built only while the list is empty, so activating the step again does
            // not add duplicates.
            if (vm.SymIdList.Count == 0)
            {
                string key = "Vmax3_SidsList";
                List<SymIdDataModel> sidkits = AppRunner.Settings.GetFromDataContext<List<SymIdDataModel>>(key);
                foreach (SymIdDataModel symid in sidkits)
                {
                    VMAXFileValidationResultViewModel result = new VMAXFileValidationResultViewModel();
                    result.SymId = new RadioButtonObject<string>(x =>
                    {
                        // The foreach variable is scoped to each pass of the loop, so each
                        // button's callback forwards its own Sid rather than the last one.
                        _service.SymIdSelected(symid.Sid);
                    })
                    {
                        Text = symid.Sid,
                        Value = symid.Sid,
                        Group = "symId"
                    };
                    result.ModelNumber = symid.Model;
                    vm.SymIdList.Add(result);
                }

                if (vm.SymIdList.Count > 0)
                {
                    var item = vm.SymIdList[0];
                    // Preselection writes SelectedSymID directly and flags the entry. For example,
                    // with stored Sids A and B, A becomes the selection.
                    vm.SelectedSymID = vm.SymIdList[0].SymId.Text;
                    item.IsSelected = true;

                }
            }
        }
    }
}
