/*
 * The closing panel of a server collection: run name, times, the completion message (with its
 * links) and Main menu / Quit. The newer server flow (V2) hands it its view model; the older one
 * (V1, SuccessWindowController) sets the DataContext and then calls SetMessage.
 */
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.CollectorRunCompleted;

namespace SeltaRio.Controls.Windows
{
    public partial class SuccessWindow : WizardPanelControl, ICollectorRunCompletedView
    {
        public SuccessWindow()
        {
            InitializeComponent();
        }

        public SuccessWindow(ICollectorRunCompletedViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the view model's Message with its links made clickable.
        /// </summary>
        public void SetMessage()
        {
            var message = DataContext?.GetType().GetProperty("Message")?.GetValue(DataContext) as string;
            AddHyperlinkText(ref txbMessage, message);
        }
    }
}
