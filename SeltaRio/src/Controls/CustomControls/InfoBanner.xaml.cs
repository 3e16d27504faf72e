using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Interaction logic for InfoBanner.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class InfoBanner : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InfoBanner()
        {
            // The message text is the DataContext itself, bound in markup.
            InitializeComponent();
        }
    }
}
