/*
 * Base for wizard panels that start collapsed and pass every change in their visibility to the
 * view model held in DataContext. It also offers a helper that fills a TextBlock with text
 * containing links.
 */
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Base
{
    public abstract class WizardPanelControl : ControlBase, IWizardPanelControl
    {
        protected WizardPanelControl()
        {
            Visibility = Visibility.Collapsed;

            IsVisibleChanged += (sender, args) =>
            {
                // ViewModel is null when DataContext is not an IWizardPanelViewModel, and the call
                // is then skipped.
                ViewModel?.OnViewVisibilityChanged(this);
            };
        }

        protected WizardPanelControl( IWizardPanelViewModel viewModel ) : this()
        {
            DataContext = viewModel;
        }

        public void AddHyperlinkText(ref TextBlock control , string text )
        {
            control.Text = "";
            // On null or empty text the block is left cleared, and its visibility is not changed.
            if (string.IsNullOrEmpty(text))
                return;

            control.Visibility = Visibility.Visible;
            control.AddTextWithLinks( text );
        }

        public IWizardPanelViewModel ViewModel => DataContext as IWizardPanelViewModel;

        public UserControl Control => this;
    }
}
