/*
 * Selects a corner radius for a progress bar from its height. Two CornerRadius values are read
 * once from the AnimatedProgressBar dictionary. Heights below 27 get the small one, and everything
 * else gets the big one.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SeltaRio.Utility.Converters
{
    public class HeightToCornerRadius : IValueConverter
    {

        private ResourceDictionary _resourceDictionary;

        private CornerRadius _cornerRadiusBig;
        private CornerRadius _cornerRadiusSmall;

        public HeightToCornerRadius()
        {
            _resourceDictionary = new ResourceDictionary();
            _resourceDictionary.Source = new Uri("/SeltaRio;component/ResourceDictionaries/AnimatedProgressBar.xaml", UriKind.RelativeOrAbsolute);
            // These are direct unboxing casts, so both keys must hold CornerRadius values or the
            // constructor throws.
            _cornerRadiusBig = (CornerRadius)_resourceDictionary["CornerRadius_Big"];
            _cornerRadiusSmall = (CornerRadius)_resourceDictionary["CornerRadius_Small"];

        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var height = 0;
            // Only whole-number text parses. 26 gives the small radius and 27 gives the big one,
            // while "26.5" fails int parsing and also gives the big radius.
            if (int.TryParse(value.ToString(), out height))
            {
                if (height < 27) return _cornerRadiusSmall;
            }
            return _cornerRadiusBig;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
