/*
 * The frame of a collector flow on the Scan tab: the flow's step panels go into grdCollectorProcess, its support text under them.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Utility;

namespace SeltaRio.Controls.Windows.Collectors
{
    public partial class BaseCollectorLayout : UserControl
    {
        public BaseCollectorLayout()
        {
            InitializeComponent();
        }

        public void AddHyperlinkText(ref TextBlock control, string text)
        {
            control.Text = "";
            if (!string.IsNullOrEmpty(text))
            {
                control.Visibility = Visibility.Visible;
                control.AddTextWithLinks(text);
            }
        }
    }
}
