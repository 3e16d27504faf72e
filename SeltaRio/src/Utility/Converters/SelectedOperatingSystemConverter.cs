/*
 * Switches an operating system button between a selected and a not-selected Style, based on a
 * bound boolean. Both Styles are loaded once per converter instance.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SeltaRio.Utility.Converters
{
    public class SelectedOperatingSystemConverter : IValueConverter
    {
        private ResourceDictionary _resDict;

        private Style _notSelected;
        private Style _selected;

        public SelectedOperatingSystemConverter()
        {
            _resDict = new ResourceDictionary();
            _resDict.Source = new Uri("/SeltaRio;component/ResourceDictionaries/SelectedOperatingSystemStyles.xaml", UriKind.RelativeOrAbsolute);
            _notSelected = _resDict["Button_Not_Selected"] as Style;
            _selected = _resDict["Button_Selected"] as Style;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so it must be a bool. Null or another type throws
            // rather than choosing a style.
            if (!(bool)value) return _notSelected;
            return _selected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
