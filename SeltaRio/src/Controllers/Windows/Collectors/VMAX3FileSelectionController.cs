/*
 * Builds the file-selection step with a VMAX3-specific service and view model. Only when the
 * current collection type is VMAX_3 does it render the view model's first-paragraph text into the
 * panel's text block through AddHyperlinkText.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Collectors.Storage.VMAX;
using SeltaRio.Services.Collectors;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper.AssetType;
using GartaTro.AssetType.NetApp;
using System.Windows;

using System.Windows.Controls;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class VMAX3FileSelectionController : FileSelectionController
    {

        public VMAX3FileSelectionController() : base( new _FileSelection())
        {
            _service = new VMAX3FileSelectionService(this);
            _panel.DataContext = _service.GetViewModel(false);
            // The view model is read back from DataContext so its paragraph text can be passed to
            // the panel.
            var viewModel = (FileSelectionViewModel)_panel.DataContext;
            if ( AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3 )
            {
                // Passing by ref hands the helper the panel's text-block field itself rather than
                // a copy of its reference.
                _panel.AddHyperlinkText(ref _panel.txbParagraphOne, viewModel.ParagraphOneText);
            }

        }
    }
}
