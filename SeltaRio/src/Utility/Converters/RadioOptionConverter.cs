/*
 * Binds a group of radio buttons to one value: a button is checked when the bound value equals its
 * ConverterParameter, and checking it writes that parameter back (the output-option steps bind
 * RunOption.Value this way).
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SeltaRio.Utility.Converters
{
    public class RadioOptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? parameter : Binding.DoNothing;
        }
    }
}
