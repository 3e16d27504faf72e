/*
 * Chooses an SVG icon's active or inactive Style. The name comes from the converter parameter and
 * the Style is looked up by that name at each conversion. Only the dictionary is cached, so any
 * icon prefix defined there works without code changes.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SeltaRio.Utility.Converters
{
    public class SvgActiveAndInActiveStyleConverter : IValueConverter
    {
        private ResourceDictionary _resourceDictionary;

        public SvgActiveAndInActiveStyleConverter()
        {
            _resourceDictionary = new ResourceDictionary();
            _resourceDictionary.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/SVGStyles.xaml", UriKind.RelativeOrAbsolute);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                // The parameter supplies the key prefix, so it is required.
                throw new ArgumentNullException("parameter is null.");
            }
            if (value != null && (bool)value)
            {
                // With parameter "Upload", true looks up "Upload_Icon_Active". False and null look
                // up "Upload_Icon_Inactive". A missing key or a non-Style entry yields null.
                return _resourceDictionary[string.Format("{0}_Icon_Active", parameter)] as Style;
            }
            return _resourceDictionary[string.Format("{0}_Icon_Inactive", parameter)] as Style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
