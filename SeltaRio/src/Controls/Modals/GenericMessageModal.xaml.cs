/*
 * A message box: the controller writes the message into txtMessage.
 */
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Controls.Modals
{
    public partial class GenericMessageModal : Window
    {
        public GenericMessageModal()
        {
            InitializeComponent();
        }
    }
}
