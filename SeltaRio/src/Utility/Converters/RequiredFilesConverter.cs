/*
 * Chooses a background brush for a required-file row from a bound boolean. Both brushes are read
 * once from the Colors dictionary, so the same instances are shared across bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SeltaRio.Utility.Converters
{
    public class RequiredFilesConverter : IValueConverter
    {
        private ResourceDictionary _resourceDictionary;
        private SolidColorBrush _missingFileBackground;
        private SolidColorBrush _fileFoundBackground;


        public RequiredFilesConverter()
        {
            _resourceDictionary = new ResourceDictionary();
            _resourceDictionary.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/Colors.xaml", UriKind.RelativeOrAbsolute);
            _missingFileBackground = _resourceDictionary["Brush_RosePink"] as SolidColorBrush;
            _fileFoundBackground = _resourceDictionary["Brush_Transparent"] as SolidColorBrush;
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool hasError = false;
            // The value is read as text. "True" returns the transparent brush, while "False" or
            // any text that is not a boolean returns the rose-pink brush. A null value throws on
            // ToString.
            if (bool.TryParse(value.ToString(), out hasError))
            {
                if (!hasError) return _missingFileBackground;
                return _fileFoundBackground;
            }
            return _missingFileBackground;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
