using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Interaction logic for ErrorBanner.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ErrorBanner : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ErrorBanner()
        {
            // The message text is the DataContext itself, bound in markup.
            InitializeComponent();
        }
    }
}
