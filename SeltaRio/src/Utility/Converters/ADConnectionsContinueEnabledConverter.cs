/*
 * Decides whether a continue action is enabled from a bound collection of directory connection
 * results. It yields true unless some connection is still waiting to scan or is mid-scan. Anything
 * that is not that collection type, null included, counts as enabled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Converters
{
    public class ADConnectionsContinueEnabledConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>))
                return true;

            // A snapshot of the items is searched for the first RUN_SCAN or IN_PROGRESS status,
            // and the result is true only when none is found. For example, two connections where
            // one is IN_PROGRESS give false.
            return ((ObservableCollection<ActiveDirectoryScanResultConnectionViewModel>)value).ToList().FirstOrDefault(x =>
                x.ConnectionStatusType == ConnectionStatusType.RUN_SCAN ||
                x.ConnectionStatusType == ConnectionStatusType.IN_PROGRESS
                ) == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
