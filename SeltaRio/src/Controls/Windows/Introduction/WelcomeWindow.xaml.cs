/*
 * The older welcome window: language choice and Get started.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Windows.Introduction
{
    public partial class WelcomeWindow : Window
    {
        public WelcomeWindow()
        {
            InitializeComponent();
        }
    }
}
