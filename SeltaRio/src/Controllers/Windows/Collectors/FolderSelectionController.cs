/*
 * Controller for the folder selection step. The constructor binds a view model built for the given
 * collection type and adds hyperlink text to one paragraph chosen by that type. Each time the step
 * becomes active, OnActive rewrites the Hitachi header and paragraph text from the current
 * performance-collection setting.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class FolderSelectionController : LinkedListBaseController<_FolderSelection, FolderSelectionService>
    {
        #region Constructor

        /// <summary>
        /// isLegacy defaults to false and is passed with type straight to the service that builds
        /// the view model.
        /// </summary>
        public FolderSelectionController(CollectionType type, bool isLegacy = false) : base(new _FolderSelection())
        {
            _service = new FolderSelectionService(this);
            _panel.DataContext = _service.GetViewModel(type, isLegacy);

            FolderSelectionViewModel viewModel = (FolderSelectionViewModel)_panel.DataContext;

            // Each type puts hyperlink text into a different paragraph: ClariionVNX uses paragraph
            // three, VMAX_1_2 uses paragraph two B, and the three backup types share paragraph two
            // A. Any other type adds no hyperlink.
            switch (type)
            {
                case CollectionType.ClariionVNX:
                    _panel.AddHyperlinkText(ref _panel.txbParagraphThree, viewModel.ParagraphThreeText);
                    break;
                case CollectionType.VMAX_1_2:
                    _panel.AddHyperlinkText(ref _panel.txbParagraphTwoB, viewModel.ParagraphTwoBText);
                    break;
                case CollectionType.Networker:
                case CollectionType.Netbackup:
                case CollectionType.TSM:
                    _panel.AddHyperlinkText(ref _panel.txbParagraphTwoA, viewModel.ParagraphTwoAText);
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Runs when the step becomes active, so the text follows the setting at that moment rather
        /// than at construction. It checks the global current collection type, not the type passed
        /// to the constructor.
        /// </summary>
        protected override void OnActive()
        {
            FolderSelectionViewModel viewModel = (FolderSelectionViewModel)_panel.DataContext;

            if (AppRunner.Settings.CurrentCollectionType == CollectionType.Hitachi)
            {
                // With performance collection the texts come from perfFilesError and
                // zipcsvParagraph, without it from confInfoError and zipParagraph.
                if (AppRunner.Settings.WithPerformanceCollection)
                {
                    viewModel.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.perfFilesError);
                    viewModel.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.zipcsvParagraph);
                }
                else
                {
                    viewModel.ConfPerfHeaderText.Value = Strings.GetString(Strings.StringIndex.confInfoError);
                    viewModel.ParagraphOneZipCsvText.Value = Strings.GetString(Strings.StringIndex.zipParagraph);
                }
            }
        }
    }
}
