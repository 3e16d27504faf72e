/*
 * Turns a day's status into the Style of a calendar day cell. The constructor loads
 * DayStatusStyles once and caches three Styles. Convert resolves the bound value through the
 * shared DayStatusHelper and returns the matching Style, or the grayed-out one when it cannot
 * match.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SeltaRio.Controls.CustomControls;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{
    public class DayStatusConverter : IValueConverter
    {
        private DayStatusHelper DayStatusInstance
        {
            get { return SingeltonBase<DayStatusHelper>.Instance; }
        }

        private ResourceDictionary _resourceDictionary;

        private Style _grayOut;
        private Style _selected;
        private Style _selectable;

        public DayStatusConverter()
        {
            _resourceDictionary = new ResourceDictionary();
            _resourceDictionary.Source = new Uri("/SeltaRio;component/ResourceDictionaries/Global/DayStatusStyles.xaml", UriKind.RelativeOrAbsolute);

            // An entry that is not a Style leaves its field null, so Convert would return null for
            // that status.
            _grayOut = _resourceDictionary["DayStatus_GrayOut"] as Style;
            _selected = _resourceDictionary["DayStatus_Selected"] as Style;
            _selectable = _resourceDictionary["DayStatus_Selectable"] as Style;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is turned into text before parsing, so it must not be null; an enum value
            // and its name resolve alike.
            var stringVal = value.ToString();

            var status = DayStatus.None;
            if (DayStatusInstance.TryParse(stringVal, out status))
            {
                switch (status)
                {
                    case DayStatus.GrayOut:
                        return _grayOut;
                    case DayStatus.Selected:
                        return _selected;
                    case DayStatus.Selectable:
                        return _selectable;
                }
            }


            // A failed parse, or a status without a case such as None, falls back to the
            // grayed-out style.
            return _grayOut;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
