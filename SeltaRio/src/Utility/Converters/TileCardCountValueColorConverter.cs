/*
 * Styles a tile's count text differently for zero and non-zero counts. It looks up Styles by a
 * prefix passed as the converter parameter, in a ServerDiscovery resource dictionary loaded once
 * per instance.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SeltaRio.Utility.Converters
{
    public class TileCardCountValueColorConverter : IValueConverter
    {
        private ResourceDictionary _resourceDictionary;

        public TileCardCountValueColorConverter()
        {
            _resourceDictionary = new ResourceDictionary();
            _resourceDictionary.Source = new Uri("/SeltaRio;component/ResourceDictionaries/ServerDiscovery_Resources.xaml", UriKind.RelativeOrAbsolute);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter is null.");
            }
            // The value is formatted to text and then parsed as an int, so text that is not an
            // integer throws. With parameter "Server", 3 picks "ServerCountTextNonZero", while 0,
            // a negative number or null picks "ServerCountTextZero".
            if (value != null && int.Parse(string.Format("{0}", value)) > 0)
            {
                return _resourceDictionary[string.Format("{0}CountTextNonZero", parameter)] as Style;
            }
            return _resourceDictionary[string.Format("{0}CountTextZero", parameter)] as Style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }



    }
}
