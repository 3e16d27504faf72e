/*
 * The splash window shown while the collector starts: the collector type and version.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Introduction.SplashScreen
{
    public partial class CorporateSplashScreenWindow : Window
    {
        public CorporateSplashScreenWindow()
        {
            InitializeComponent();
        }
    }
}
