/*
 * Draggable summary window for a quick scan, together with two converters that format credential
 * type strings from bindings, with "SSH" treated as a special case.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery {
    /// <summary>
    /// Interaction logic for RapidDiscoveryRichScanSummaryModal.xaml
    /// </summary>
    public partial class RapidDiscoveryRichScanSummaryModal : Window {
        public RapidDiscoveryRichScanSummaryModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }

    public class ElevatedPrivilegesVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the exact string "SSH" shows the elevated-privileges element; any other string,
            // and null, collapses it, while a non-string value throws InvalidCastException.
            return (string)value == "SSH" ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }


    public class CredentialsStringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "SSH" yields "(SSH," with the parenthesis left open and a trailing comma, while any
            // other first value is wrapped whole, so "Windows" becomes "(Windows)" and null
            // becomes "()".
            if (values.Length > 0 && ((string)values[0]) == "SSH" )
            {
                return "(SSH,";
            }
            return string.Format("({0})", values[0]);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
