/*
 * Tells the user that this collector has expired.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class CollectorExpiredModal : Window
    {
        public CollectorExpiredModal()
        {
            InitializeComponent();
        }
    }
}
