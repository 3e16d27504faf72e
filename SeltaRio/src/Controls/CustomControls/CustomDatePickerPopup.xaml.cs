/*
 * Loads the control's XAML-defined layout in its constructor and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using SeltaRio.Models.ViewModels.CustomControls;

namespace SeltaRio.Controls.CustomControls
{
    /// <summary>
    /// Interaction logic for CustomDatePickerPopup.xaml
    /// </summary>
    public partial class CustomDatePickerPopup : UserControl
    {
        public CustomDatePickerPopup()
        {
            // Must run first, because the named XAML elements are unset until this call builds
            // them.
            InitializeComponent();
        }
    }
}
