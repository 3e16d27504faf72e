/*
 * Fills an import-path-summary view model with its fixed title, section labels and column headers,
 * and gives it a new OK button that closes the modal through the controller. A caller's view model
 * is reused, so any path data it already holds is kept, while a null argument gets a fresh view
 * model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Windows;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ImportPathSummaryService : BaseModalService<ImportPathSummaryController, ImportPathSummaryViewModel>
    {
        public ImportPathSummaryService(ImportPathSummaryController controller)
        {
            _controller = controller;
        }

        public ImportPathSummaryViewModel GetViewModel(ImportPathSummaryViewModel viewModel)
        {
            _viewModel = viewModel;
            if(_viewModel == null)
                _viewModel = new ImportPathSummaryViewModel();

            _viewModel.Title = "Imported Path Summary";
            _viewModel.SuccessfulText = "Paths successfully imported";
            _viewModel.FailedText = "Paths with an error";
            _viewModel.PathHeader = "Path";
            _viewModel.StatusHeader = "Status";
            // A new ButtonObject replaces any OK button the caller's view model held, dropping
            // that button's earlier command.
            _viewModel.OkButton = new ButtonObject();
            _viewModel.OkButton.Text = "OK";
            _viewModel.OkButton.SetCommand(x => _controller.CloseModal());

            return _viewModel;
        }
    }
}
