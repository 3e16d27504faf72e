/*
 * Fills the public-key modal's view model with its title, instructions and two buttons.
 * GetViewModel reuses the caller's view model when one is given, so data already on it, such as
 * the key text, is kept; a null argument gets a new view model. Cancel closes through the
 * controller, and Copy puts the key text on the clipboard.
 */
using SeltaRio.Controllers.Modals.Pure;
using SeltaRio.Models.ViewModels.Modals.Pure;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Services.Modals.Pure
{
    [ExcludeFromCodeCoverage]
    public class PublicKeyModalService : BaseModalService<PublicKeyModalController, PublicKeyModalViewModel>
    {
        public PublicKeyModalService(PublicKeyModalController controller)
        {
            _controller = controller;
        }

        public PublicKeyModalViewModel GetViewModel(PublicKeyModalViewModel viewModel)
        {
            _viewModel = viewModel;
            if (_viewModel == null)
            {
                _viewModel = new PublicKeyModalViewModel();
            }

            _viewModel.Title = "Get Public Key";
            _viewModel.ParagraphOne = "Copy the public key to clipboard and then open and log in to Pure app dashboard. Use this key to create a new API client.";
            _viewModel.PublicKeyDisplayTitle = "Public Key";
            _viewModel.Cancel = new ButtonObject();
            _viewModel.Cancel.Text = "Cancel";
            _viewModel.Cancel.SetCommand((x) => _controller.CloseModal());
            _viewModel.CopyToClipboard = new ButtonObject();
            _viewModel.CopyToClipboard.Text = "Copy To Clipboard";
            // The key is read when the button is clicked, not when it is wired, so whatever
            // PublicKey.Content holds at that moment is what gets copied.
            _viewModel.CopyToClipboard.SetCommand((x) => { Clipboard.SetText(_viewModel.PublicKey.Content); });

            return _viewModel;
        }

    }
}
